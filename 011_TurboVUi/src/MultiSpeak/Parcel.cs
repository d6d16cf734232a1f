namespace TurboVUi.MultiSpeak {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class parcel : TurboVUi.MultiSpeak.mspPolygonObject {
        
        private string descriptionField;
        
        private string ownerField;
        
        private string sectionField;
        
        private string townshipField;
        
        private string rangeField;
        
        private string legalDescriptionField;
        
        private string[] premiseListField;
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public string owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        public string section {
            get {
                return this.sectionField;
            }
            set {
                this.sectionField = value;
            }
        }
        
        public string township {
            get {
                return this.townshipField;
            }
            set {
                this.townshipField = value;
            }
        }
        
        public string range {
            get {
                return this.rangeField;
            }
            set {
                this.rangeField = value;
            }
        }
        
        public string legalDescription {
            get {
                return this.legalDescriptionField;
            }
            set {
                this.legalDescriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("premiseID", IsNullable=false)]
        public string[] premiseList {
            get {
                return this.premiseListField;
            }
            set {
                this.premiseListField = value;
            }
        }
    }
}
