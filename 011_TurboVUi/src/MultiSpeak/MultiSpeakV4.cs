#pragma warning disable 1591

namespace TurboVUi.MultiSpeak {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class mspOverCurrentDeviceList {
        
        private mspOverCurrentDevice[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("sectionalizer", typeof(sectionalizer))]
        [System.Xml.Serialization.XmlElementAttribute("fuse", typeof(fuse))]
        [System.Xml.Serialization.XmlElementAttribute("recloser", typeof(recloser))]
        [System.Xml.Serialization.XmlElementAttribute("breaker", typeof(breaker))]
        [System.Xml.Serialization.XmlElementAttribute("mspOverCurrentDevice", typeof(mspOverCurrentDevice))]
        public mspOverCurrentDevice[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(spanGuy))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(mspElectricLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ohSecondaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ugSecondaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ohPrimaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ugPrimaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(mspConnectivityLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(genericLineFeature))]
    public abstract partial class mspLineObject : mspObject {
        
        private LineStringType complexLineField;
        
        public LineStringType complexLine {
            get {
                return this.complexLineField;
            }
            set {
                this.complexLineField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ohPrimaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ugSecondaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ohSecondaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ugPrimaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(mspElectricLine))]
    public abstract partial class mspConnectivityLine : mspLineObject {
        
        private string gridLocationField;
        
        private genericAnnotationFeature[] annotationListField;
        
        private object[] itemsField;
        
        private ItemsChoiceType3[] itemsElementNameField;
        
        public string gridLocation {
            get {
                return this.gridLocationField;
            }
            set {
                this.gridLocationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("annotationList")]
        public genericAnnotationFeature[] annotationList {
            get {
                return this.annotationListField;
            }
            set {
                this.annotationListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("sectionID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("toNodeID", typeof(nodeIdentifier))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlElementAttribute("fromNodeID", typeof(nodeIdentifier))]
        [System.Xml.Serialization.XmlElementAttribute("parentSectionID", typeof(objectRef))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        public ItemsChoiceType3[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ohPrimaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ugSecondaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ohSecondaryLine))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ugPrimaryLine))]
    public abstract partial class mspElectricLine : mspConnectivityLine {
        
        private phaseCd phaseCodeField;
        
        private bool phaseCodeFieldSpecified;
        
        private conductor[] conductorListField;
        
        private string condNField;
        
        private float condLengthField;
        
        private bool condLengthFieldSpecified;
        
        private string constrField;
        
        private mspLoadGroup loadField;
        
        public phaseCd phaseCode {
            get {
                return this.phaseCodeField;
            }
            set {
                this.phaseCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool phaseCodeSpecified {
            get {
                return this.phaseCodeFieldSpecified;
            }
            set {
                this.phaseCodeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public conductor[] conductorList {
            get {
                return this.conductorListField;
            }
            set {
                this.conductorListField = value;
            }
        }
        
        public string condN {
            get {
                return this.condNField;
            }
            set {
                this.condNField = value;
            }
        }
        
        public float condLength {
            get {
                return this.condLengthField;
            }
            set {
                this.condLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool condLengthSpecified {
            get {
                return this.condLengthFieldSpecified;
            }
            set {
                this.condLengthFieldSpecified = value;
            }
        }
        
        public string constr {
            get {
                return this.constrField;
            }
            set {
                this.constrField = value;
            }
        }
        
        public mspLoadGroup load {
            get {
                return this.loadField;
            }
            set {
                this.loadField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class ohPrimaryLine : mspElectricLine {
        
        private float operVoltField;
        
        private bool operVoltFieldSpecified;
        
        private string condPerPhaseField;
        
        private string lengthSrcField;
        
        public float operVolt {
            get {
                return this.operVoltField;
            }
            set {
                this.operVoltField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operVoltSpecified {
            get {
                return this.operVoltFieldSpecified;
            }
            set {
                this.operVoltFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string condPerPhase {
            get {
                return this.condPerPhaseField;
            }
            set {
                this.condPerPhaseField = value;
            }
        }
        
        public string lengthSrc {
            get {
                return this.lengthSrcField;
            }
            set {
                this.lengthSrcField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class conductor {
        
        private string conductorTypeField;
        
        private mspPhase phaseField;
        
        private bool phaseFieldSpecified;
        
        public string conductorType {
            get {
                return this.conductorTypeField;
            }
            set {
                this.conductorTypeField = value;
            }
        }
        
        public mspPhase phase {
            get {
                return this.phaseField;
            }
            set {
                this.phaseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool phaseSpecified {
            get {
                return this.phaseFieldSpecified;
            }
            set {
                this.phaseFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class genericLineFeature : mspLineObject {
        
        private string featureTypeField;
        
        private string featureSubtypeField;
        
        public string featureType {
            get {
                return this.featureTypeField;
            }
            set {
                this.featureTypeField = value;
            }
        }
        
        public string featureSubtype {
            get {
                return this.featureSubtypeField;
            }
            set {
                this.featureSubtypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class spanGuy : mspLineObject {
        
        private float attachmentHeightField;
        
        private bool attachmentHeightFieldSpecified;
        
        public float attachmentHeight {
            get {
                return this.attachmentHeightField;
            }
            set {
                this.attachmentHeightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool attachmentHeightSpecified {
            get {
                return this.attachmentHeightFieldSpecified;
            }
            set {
                this.attachmentHeightFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class ohSecondaryLine : mspElectricLine {
        
        private ohSecondaryLineSecondaryType secondaryTypeField;
        
        private bool secondaryTypeFieldSpecified;
        
        private float operVoltField;
        
        private bool operVoltFieldSpecified;
        
        private string condPerPhaseField;
        
        private string lengthSrcField;
        
        public ohSecondaryLineSecondaryType secondaryType {
            get {
                return this.secondaryTypeField;
            }
            set {
                this.secondaryTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool secondaryTypeSpecified {
            get {
                return this.secondaryTypeFieldSpecified;
            }
            set {
                this.secondaryTypeFieldSpecified = value;
            }
        }
        
        public float operVolt {
            get {
                return this.operVoltField;
            }
            set {
                this.operVoltField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operVoltSpecified {
            get {
                return this.operVoltFieldSpecified;
            }
            set {
                this.operVoltFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string condPerPhase {
            get {
                return this.condPerPhaseField;
            }
            set {
                this.condPerPhaseField = value;
            }
        }
        
        public string lengthSrc {
            get {
                return this.lengthSrcField;
            }
            set {
                this.lengthSrcField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class ugSecondaryLine : mspElectricLine {
        
        private float operVoltField;
        
        private bool operVoltFieldSpecified;
        
        private ugSecondaryLineUGSecType uGSecTypeField;
        
        private bool uGSecTypeFieldSpecified;
        
        private bool isInConduitField;
        
        private bool isInConduitFieldSpecified;
        
        private string manufacturerField;
        
        private string condPerPhaseField;
        
        private string lengthSrcField;
        
        public float operVolt {
            get {
                return this.operVoltField;
            }
            set {
                this.operVoltField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operVoltSpecified {
            get {
                return this.operVoltFieldSpecified;
            }
            set {
                this.operVoltFieldSpecified = value;
            }
        }
        
        public ugSecondaryLineUGSecType uGSecType {
            get {
                return this.uGSecTypeField;
            }
            set {
                this.uGSecTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool uGSecTypeSpecified {
            get {
                return this.uGSecTypeFieldSpecified;
            }
            set {
                this.uGSecTypeFieldSpecified = value;
            }
        }
        
        public bool isInConduit {
            get {
                return this.isInConduitField;
            }
            set {
                this.isInConduitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInConduitSpecified {
            get {
                return this.isInConduitFieldSpecified;
            }
            set {
                this.isInConduitFieldSpecified = value;
            }
        }
        
        public string manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string condPerPhase {
            get {
                return this.condPerPhaseField;
            }
            set {
                this.condPerPhaseField = value;
            }
        }
        
        public string lengthSrc {
            get {
                return this.lengthSrcField;
            }
            set {
                this.lengthSrcField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class ugPrimaryLine : mspElectricLine {
        
        private float operVoltField;
        
        private bool operVoltFieldSpecified;
        
        private bool isInConduitField;
        
        private bool isInConduitFieldSpecified;
        
        private string manufacturerField;
        
        private string condPerPhaseField;
        
        private string lengthSrcField;
        
        public float operVolt {
            get {
                return this.operVoltField;
            }
            set {
                this.operVoltField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool operVoltSpecified {
            get {
                return this.operVoltFieldSpecified;
            }
            set {
                this.operVoltFieldSpecified = value;
            }
        }
        
        public bool isInConduit {
            get {
                return this.isInConduitField;
            }
            set {
                this.isInConduitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isInConduitSpecified {
            get {
                return this.isInConduitFieldSpecified;
            }
            set {
                this.isInConduitFieldSpecified = value;
            }
        }
        
        public string manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string condPerPhase {
            get {
                return this.condPerPhaseField;
            }
            set {
                this.condPerPhaseField = value;
            }
        }
        
        public string lengthSrc {
            get {
                return this.lengthSrcField;
            }
            set {
                this.lengthSrcField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class pickList {
        
        private extensions extensionsField;
        
        private extensionsItem[] extensionsListField;
        
        private pickListItem[] pickListItemField;
        
        public extensions extensions {
            get {
                return this.extensionsField;
            }
            set {
                this.extensionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public extensionsItem[] extensionsList {
            get {
                return this.extensionsListField;
            }
            set {
                this.extensionsListField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("pickListItem")]
        public pickListItem[] pickListItem {
            get {
                return this.pickListItemField;
            }
            set {
                this.pickListItemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class pickListItem {
        
        private extensions extensionsField;
        
        private extensionsItem[] extensionsListField;
        
        private string stockNumberField;
        
        private float quantityField;
        
        private bool quantityFieldSpecified;
        
        private unitActn unitActionField;
        
        private bool unitActionFieldSpecified;
        
        private objectRef materialItemIDField;
        
        public extensions extensions {
            get {
                return this.extensionsField;
            }
            set {
                this.extensionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public extensionsItem[] extensionsList {
            get {
                return this.extensionsListField;
            }
            set {
                this.extensionsListField = value;
            }
        }
        
        public string stockNumber {
            get {
                return this.stockNumberField;
            }
            set {
                this.stockNumberField = value;
            }
        }
        
        public float quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified {
            get {
                return this.quantityFieldSpecified;
            }
            set {
                this.quantityFieldSpecified = value;
            }
        }
        
        public unitActn unitAction {
            get {
                return this.unitActionField;
            }
            set {
                this.unitActionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool unitActionSpecified {
            get {
                return this.unitActionFieldSpecified;
            }
            set {
                this.unitActionFieldSpecified = value;
            }
        }
        
        public objectRef materialItemID {
            get {
                return this.materialItemIDField;
            }
            set {
                this.materialItemIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class spatialFeatureGroup : mspPointObject {
        
        private capacitorBank[] capacitorBankField;
        
        private loadManagementDevice[] loadManagementDeviceField;
        
        private measurementDevice[] measurementDeviceField;
        
        private meter[] meterField;
        
        private outageDetectionDevice[] outageDetectionDeviceField;
        
        private overcurrentDeviceBank[] overcurrentDeviceBankField;
        
        private pole[] poleField;
        
        private powerSystemDevice[] powerSystemDeviceField;
        
        private regulatorBank[] regulatorBankField;
        
        private riser[] riserField;
        
        private serviceLocation[] serviceLocationField;
        
        private streetLight[] streetLightField;
        
        private substation[] substationField;
        
        private primaryCabinet[] primaryCabnetField;
        
        private switchDeviceBank[] switchDeviceBankField;
        
        private transformerBank[] transformerBankField;
        
        private ohPrimaryLine[] ohPrimaryLineField;
        
        private ohSecondaryLine[] ohSecondaryLineField;
        
        private ugPrimaryLine[] ugPrimaryLineField;
        
        private ugSecondaryLine[] ugSecondaryLineField;
        
        private secondaryJunctionBox[] secondaryJunctionBoxField;
        
        private parcel[] parcelField;
        
        private premise[] premiseField;
        
        [System.Xml.Serialization.XmlElementAttribute("capacitorBank")]
        public capacitorBank[] capacitorBank {
            get {
                return this.capacitorBankField;
            }
            set {
                this.capacitorBankField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("loadManagementDevice")]
        public loadManagementDevice[] loadManagementDevice {
            get {
                return this.loadManagementDeviceField;
            }
            set {
                this.loadManagementDeviceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("measurementDevice")]
        public measurementDevice[] measurementDevice {
            get {
                return this.measurementDeviceField;
            }
            set {
                this.measurementDeviceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("meter")]
        public meter[] meter {
            get {
                return this.meterField;
            }
            set {
                this.meterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("outageDetectionDevice")]
        public outageDetectionDevice[] outageDetectionDevice {
            get {
                return this.outageDetectionDeviceField;
            }
            set {
                this.outageDetectionDeviceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("overcurrentDeviceBank")]
        public overcurrentDeviceBank[] overcurrentDeviceBank {
            get {
                return this.overcurrentDeviceBankField;
            }
            set {
                this.overcurrentDeviceBankField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("pole")]
        public pole[] pole {
            get {
                return this.poleField;
            }
            set {
                this.poleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("powerSystemDevice")]
        public powerSystemDevice[] powerSystemDevice {
            get {
                return this.powerSystemDeviceField;
            }
            set {
                this.powerSystemDeviceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("regulatorBank")]
        public regulatorBank[] regulatorBank {
            get {
                return this.regulatorBankField;
            }
            set {
                this.regulatorBankField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("riser")]
        public riser[] riser {
            get {
                return this.riserField;
            }
            set {
                this.riserField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("serviceLocation")]
        public serviceLocation[] serviceLocation {
            get {
                return this.serviceLocationField;
            }
            set {
                this.serviceLocationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("streetLight")]
        public streetLight[] streetLight {
            get {
                return this.streetLightField;
            }
            set {
                this.streetLightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("substation")]
        public substation[] substation {
            get {
                return this.substationField;
            }
            set {
                this.substationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("primaryCabnet")]
        public primaryCabinet[] primaryCabnet {
            get {
                return this.primaryCabnetField;
            }
            set {
                this.primaryCabnetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("switchDeviceBank")]
        public switchDeviceBank[] switchDeviceBank {
            get {
                return this.switchDeviceBankField;
            }
            set {
                this.switchDeviceBankField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("transformerBank")]
        public transformerBank[] transformerBank {
            get {
                return this.transformerBankField;
            }
            set {
                this.transformerBankField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ohPrimaryLine")]
        public ohPrimaryLine[] ohPrimaryLine {
            get {
                return this.ohPrimaryLineField;
            }
            set {
                this.ohPrimaryLineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ohSecondaryLine")]
        public ohSecondaryLine[] ohSecondaryLine {
            get {
                return this.ohSecondaryLineField;
            }
            set {
                this.ohSecondaryLineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ugPrimaryLine")]
        public ugPrimaryLine[] ugPrimaryLine {
            get {
                return this.ugPrimaryLineField;
            }
            set {
                this.ugPrimaryLineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ugSecondaryLine")]
        public ugSecondaryLine[] ugSecondaryLine {
            get {
                return this.ugSecondaryLineField;
            }
            set {
                this.ugSecondaryLineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("secondaryJunctionBox")]
        public secondaryJunctionBox[] secondaryJunctionBox {
            get {
                return this.secondaryJunctionBoxField;
            }
            set {
                this.secondaryJunctionBoxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("parcel")]
        public parcel[] parcel {
            get {
                return this.parcelField;
            }
            set {
                this.parcelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("premise")]
        public premise[] premise {
            get {
                return this.premiseField;
            }
            set {
                this.premiseField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(parcel))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(genericPolygonFeature))]
    public abstract partial class mspPolygonObject : mspObject {
        
        private PolygonType polygonField;
        
        public PolygonType Polygon {
            get {
                return this.polygonField;
            }
            set {
                this.polygonField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class genericPolygonFeature : mspPolygonObject {
        
        private string featureTypeField;
        
        private string featureSubtypeField;
        
        public string featureType {
            get {
                return this.featureTypeField;
            }
            set {
                this.featureTypeField = value;
            }
        }
        
        public string featureSubtype {
            get {
                return this.featureSubtypeField;
            }
            set {
                this.featureSubtypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class genericPointFeature : mspPointObject {
        
        private string featureTypeField;
        
        private string featureSubtypeField;
        
        private graphicSymbol graphicSymbolField;
        
        public string featureType {
            get {
                return this.featureTypeField;
            }
            set {
                this.featureTypeField = value;
            }
        }
        
        public string featureSubtype {
            get {
                return this.featureSubtypeField;
            }
            set {
                this.featureSubtypeField = value;
            }
        }
        
        public graphicSymbol graphicSymbol {
            get {
                return this.graphicSymbolField;
            }
            set {
                this.graphicSymbolField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class trafficLight : mspPointObject {
        
        private string transformerBankIDField;
        
        private streetLocation streetLocationField;
        
        private string ownerField;
        
        private GPS gPSField;
        
        public string transformerBankID {
            get {
                return this.transformerBankIDField;
            }
            set {
                this.transformerBankIDField = value;
            }
        }
        
        public streetLocation streetLocation {
            get {
                return this.streetLocationField;
            }
            set {
                this.streetLocationField = value;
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
        
        public GPS GPS {
            get {
                return this.gPSField;
            }
            set {
                this.gPSField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class streetLocation {
        
        private string streetField;
        
        private string crossStreetField;
        
        private string cityField;

        private string countyField;

        private string stateField;
        
        public string street {
            get {
                return this.streetField;
            }
            set {
                this.streetField = value;
            }
        }
        
        public string crossStreet {
            get {
                return this.crossStreetField;
            }
            set {
                this.crossStreetField = value;
            }
        }
        
        public string city {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        public string county {
            get {
                return this.countyField;
            }
            set {
                this.countyField = value;
            }
        }
        
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
    }
}

#pragma warning restore 1591
