namespace TurboVUi.MultiSpeak {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class propaneUtilityInfo {
        
        private string ownerField;
        
        private string districtField;
        
        private string serviceLocationIDField;
        
        private string accountNumberField;
        
        private string customerIDField;
        
        private PointType mapLocationField;
        
        public string owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        public string district {
            get {
                return this.districtField;
            }
            set {
                this.districtField = value;
            }
        }
        
        public string serviceLocationID {
            get {
                return this.serviceLocationIDField;
            }
            set {
                this.serviceLocationIDField = value;
            }
        }
        
        public string accountNumber {
            get {
                return this.accountNumberField;
            }
            set {
                this.accountNumberField = value;
            }
        }
        
        public string customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public PointType mapLocation {
            get {
                return this.mapLocationField;
            }
            set {
                this.mapLocationField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class waterMeter : mspMeter {
        
        private waterNameplate waterNameplateField;
        
        private waterUtilityInfo waterUtilityInfoField;
        
        public waterNameplate waterNameplate {
            get {
                return this.waterNameplateField;
            }
            set {
                this.waterNameplateField = value;
            }
        }
        
        public waterUtilityInfo waterUtilityInfo {
            get {
                return this.waterUtilityInfoField;
            }
            set {
                this.waterUtilityInfoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class waterNameplate {
        
        private waterNameplateInstallType installTypeField;

        private bool installTypeFieldSpecified;
        
        private waterNameplateFluidType fluidTypeField;

        private bool fluidTypeFieldSpecified;
        
        private waterNameplateDriveType driveTypeField;

        private bool driveTypeFieldSpecified;

        private waterNameplatePipeSize pipeSizeField;

        private bool pipeSizeFieldSpecified;
        
        public waterNameplateInstallType installType {
            get {
                return this.installTypeField;
            }
            set {
                this.installTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool installTypeSpecified {
            get {
                return this.installTypeFieldSpecified;
            }
            set {
                this.installTypeFieldSpecified = value;
            }
        }
        
        public waterNameplateFluidType fluidType {
            get {
                return this.fluidTypeField;
            }
            set {
                this.fluidTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fluidTypeSpecified {
            get {
                return this.fluidTypeFieldSpecified;
            }
            set {
                this.fluidTypeFieldSpecified = value;
            }
        }
        
        public waterNameplateDriveType driveType {
            get {
                return this.driveTypeField;
            }
            set {
                this.driveTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool driveTypeSpecified {
            get {
                return this.driveTypeFieldSpecified;
            }
            set {
                this.driveTypeFieldSpecified = value;
            }
        }
        
        public waterNameplatePipeSize pipeSize {
            get {
                return this.pipeSizeField;
            }
            set {
                this.pipeSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pipeSizeSpecified {
            get {
                return this.pipeSizeFieldSpecified;
            }
            set {
                this.pipeSizeFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class waterUtilityInfo {
        
        private string ownerField;
        
        private string districtField;
        
        private string serviceLocationIDField;
        
        private string accountNumberField;
        
        private string customerIDField;
        
        private PointType mapLocationField;
        
        public string owner {
            get {
                return this.ownerField;
            }
            set {
                this.ownerField = value;
            }
        }
        
        public string district {
            get {
                return this.districtField;
            }
            set {
                this.districtField = value;
            }
        }
        
        public string serviceLocationID {
            get {
                return this.serviceLocationIDField;
            }
            set {
                this.serviceLocationIDField = value;
            }
        }
        
        public string accountNumber {
            get {
                return this.accountNumberField;
            }
            set {
                this.accountNumberField = value;
            }
        }
        
        public string customerID {
            get {
                return this.customerIDField;
            }
            set {
                this.customerIDField = value;
            }
        }
        
        public PointType mapLocation {
            get {
                return this.mapLocationField;
            }
            set {
                this.mapLocationField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class electricMeter : mspMeter {
        
        private electricNameplate electricNameplateField;
        
        private utilityInfo utilityInfoField;
        
        public electricNameplate electricNameplate {
            get {
                return this.electricNameplateField;
            }
            set {
                this.electricNameplateField = value;
            }
        }
        
        public utilityInfo utilityInfo {
            get {
                return this.utilityInfoField;
            }
            set {
                this.utilityInfoField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class testedElectricMeter : receivedElectricMeter {
        
        private meterTest[] meterTestListField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public meterTest[] meterTestList {
            get {
                return this.meterTestListField;
            }
            set {
                this.meterTestListField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class meterTest {
        
        private System.DateTime testDateField;
        
        private bool testDateFieldSpecified;
        
        private asFound asFoundField;
        
        private asLeft asLeftField;
        
        private string reasonField;
        
        private string testersInitialsField;
        
        private string testCompanyField;
        
        private string commentsField;
        
        private float revolutionsField;
        
        private bool revolutionsFieldSpecified;
        
        public System.DateTime testDate {
            get {
                return this.testDateField;
            }
            set {
                this.testDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool testDateSpecified {
            get {
                return this.testDateFieldSpecified;
            }
            set {
                this.testDateFieldSpecified = value;
            }
        }
        
        public asFound asFound {
            get {
                return this.asFoundField;
            }
            set {
                this.asFoundField = value;
            }
        }
        
        public asLeft asLeft {
            get {
                return this.asLeftField;
            }
            set {
                this.asLeftField = value;
            }
        }
        
        public string reason {
            get {
                return this.reasonField;
            }
            set {
                this.reasonField = value;
            }
        }
        
        public string testersInitials {
            get {
                return this.testersInitialsField;
            }
            set {
                this.testersInitialsField = value;
            }
        }
        
        public string testCompany {
            get {
                return this.testCompanyField;
            }
            set {
                this.testCompanyField = value;
            }
        }
        
        public string comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        public float revolutions {
            get {
                return this.revolutionsField;
            }
            set {
                this.revolutionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool revolutionsSpecified {
            get {
                return this.revolutionsFieldSpecified;
            }
            set {
                this.revolutionsFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class asFound {
        
        private string kWhReadingField;
        
        private float kWReadingField;
        
        private bool kWReadingFieldSpecified;
        
        private float kVArReadingField;
        
        private bool kVArReadingFieldSpecified;
        
        private float powerFactorReadingField;
        
        private bool powerFactorReadingFieldSpecified;
        
        private float resultHighField;
        
        private bool resultHighFieldSpecified;
        
        private float resultLowField;
        
        private bool resultLowFieldSpecified;
        
        private float resultLLField;
        
        private bool resultLLFieldSpecified;
        
        private float kWResultField;
        
        private bool kWResultFieldSpecified;
        
        private float kVArResultField;
        
        private bool kVArResultFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string kWhReading {
            get {
                return this.kWhReadingField;
            }
            set {
                this.kWhReadingField = value;
            }
        }
        
        public float kWReading {
            get {
                return this.kWReadingField;
            }
            set {
                this.kWReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kWReadingSpecified {
            get {
                return this.kWReadingFieldSpecified;
            }
            set {
                this.kWReadingFieldSpecified = value;
            }
        }
        
        public float kVArReading {
            get {
                return this.kVArReadingField;
            }
            set {
                this.kVArReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kVArReadingSpecified {
            get {
                return this.kVArReadingFieldSpecified;
            }
            set {
                this.kVArReadingFieldSpecified = value;
            }
        }
        
        public float powerFactorReading {
            get {
                return this.powerFactorReadingField;
            }
            set {
                this.powerFactorReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool powerFactorReadingSpecified {
            get {
                return this.powerFactorReadingFieldSpecified;
            }
            set {
                this.powerFactorReadingFieldSpecified = value;
            }
        }
        
        public float resultHigh {
            get {
                return this.resultHighField;
            }
            set {
                this.resultHighField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resultHighSpecified {
            get {
                return this.resultHighFieldSpecified;
            }
            set {
                this.resultHighFieldSpecified = value;
            }
        }
        
        public float resultLow {
            get {
                return this.resultLowField;
            }
            set {
                this.resultLowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resultLowSpecified {
            get {
                return this.resultLowFieldSpecified;
            }
            set {
                this.resultLowFieldSpecified = value;
            }
        }
        
        public float resultLL {
            get {
                return this.resultLLField;
            }
            set {
                this.resultLLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resultLLSpecified {
            get {
                return this.resultLLFieldSpecified;
            }
            set {
                this.resultLLFieldSpecified = value;
            }
        }
        
        public float kWResult {
            get {
                return this.kWResultField;
            }
            set {
                this.kWResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kWResultSpecified {
            get {
                return this.kWResultFieldSpecified;
            }
            set {
                this.kWResultFieldSpecified = value;
            }
        }
        
        public float kVArResult {
            get {
                return this.kVArResultField;
            }
            set {
                this.kVArResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kVArResultSpecified {
            get {
                return this.kVArResultFieldSpecified;
            }
            set {
                this.kVArResultFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class asLeft {
        
        private string kWhReadingField;
        
        private float kWReadingField;
        
        private bool kWReadingFieldSpecified;
        
        private float kVArReadingField;
        
        private bool kVArReadingFieldSpecified;
        
        private float powerFactorReadingField;
        
        private bool powerFactorReadingFieldSpecified;
        
        private float resultHighField;
        
        private bool resultHighFieldSpecified;
        
        private float resultLowField;
        
        private bool resultLowFieldSpecified;
        
        private float resultLLField;
        
        private bool resultLLFieldSpecified;
        
        private float kWResultField;
        
        private bool kWResultFieldSpecified;
        
        private float kVArResultField;
        
        private bool kVArResultFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string kWhReading {
            get {
                return this.kWhReadingField;
            }
            set {
                this.kWhReadingField = value;
            }
        }
        
        public float kWReading {
            get {
                return this.kWReadingField;
            }
            set {
                this.kWReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kWReadingSpecified {
            get {
                return this.kWReadingFieldSpecified;
            }
            set {
                this.kWReadingFieldSpecified = value;
            }
        }
        
        public float kVArReading {
            get {
                return this.kVArReadingField;
            }
            set {
                this.kVArReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kVArReadingSpecified {
            get {
                return this.kVArReadingFieldSpecified;
            }
            set {
                this.kVArReadingFieldSpecified = value;
            }
        }
        
        public float powerFactorReading {
            get {
                return this.powerFactorReadingField;
            }
            set {
                this.powerFactorReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool powerFactorReadingSpecified {
            get {
                return this.powerFactorReadingFieldSpecified;
            }
            set {
                this.powerFactorReadingFieldSpecified = value;
            }
        }
        
        public float resultHigh {
            get {
                return this.resultHighField;
            }
            set {
                this.resultHighField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resultHighSpecified {
            get {
                return this.resultHighFieldSpecified;
            }
            set {
                this.resultHighFieldSpecified = value;
            }
        }
        
        public float resultLow {
            get {
                return this.resultLowField;
            }
            set {
                this.resultLowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resultLowSpecified {
            get {
                return this.resultLowFieldSpecified;
            }
            set {
                this.resultLowFieldSpecified = value;
            }
        }
        
        public float resultLL {
            get {
                return this.resultLLField;
            }
            set {
                this.resultLLField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resultLLSpecified {
            get {
                return this.resultLLFieldSpecified;
            }
            set {
                this.resultLLFieldSpecified = value;
            }
        }
        
        public float kWResult {
            get {
                return this.kWResultField;
            }
            set {
                this.kWResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kWResultSpecified {
            get {
                return this.kWResultFieldSpecified;
            }
            set {
                this.kWResultFieldSpecified = value;
            }
        }
        
        public float kVArResult {
            get {
                return this.kVArResultField;
            }
            set {
                this.kVArResultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kVArResultSpecified {
            get {
                return this.kVArResultFieldSpecified;
            }
            set {
                this.kVArResultFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LMDeviceExchange))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(inHomeDisplayExchange))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CDDeviceExchange))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class mspDeviceExchange : mspObject {
        
        private string serviceLocationIDField;
        
        private string meterBaseIDField;
        
        private string meterIDField;
        
        private string meterNoField;
        
        public string serviceLocationID {
            get {
                return this.serviceLocationIDField;
            }
            set {
                this.serviceLocationIDField = value;
            }
        }
        
        public string meterBaseID {
            get {
                return this.meterBaseIDField;
            }
            set {
                this.meterBaseIDField = value;
            }
        }
        
        public string meterID {
            get {
                return this.meterIDField;
            }
            set {
                this.meterIDField = value;
            }
        }
        
        public string meterNo {
            get {
                return this.meterNoField;
            }
            set {
                this.meterNoField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class LMDeviceExchange : mspDeviceExchange {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class inHomeDisplayExchange : mspDeviceExchange {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class CDDeviceExchange : mspDeviceExchange {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class AVLEvent : mspObject {
        
        private System.DateTime gMTTimeField;
        
        private bool gMTTimeFieldSpecified;
        
        private string eventTypeField;
        
        private GPS gPSField;
        
        private AVLAddress aVLAddressField;
        
        private telemetry telemetryField;
        
        public System.DateTime GMTTime {
            get {
                return this.gMTTimeField;
            }
            set {
                this.gMTTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GMTTimeSpecified {
            get {
                return this.gMTTimeFieldSpecified;
            }
            set {
                this.gMTTimeFieldSpecified = value;
            }
        }
        
        public string eventType {
            get {
                return this.eventTypeField;
            }
            set {
                this.eventTypeField = value;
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
        
        public AVLAddress AVLAddress {
            get {
                return this.aVLAddressField;
            }
            set {
                this.aVLAddressField = value;
            }
        }
        
        public telemetry telemetry {
            get {
                return this.telemetryField;
            }
            set {
                this.telemetryField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public partial class AVLAddress {
        
        private string streetField;
        
        private string crossStreetField;
        
        private string cityField;
        
        private string stateField;
        
        private string postalCodeField;
        
        private string countryField;
        
        private string pOINameField;
        
        private string pOITypeField;
        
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
        
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        public string postalCode {
            get {
                return this.postalCodeField;
            }
            set {
                this.postalCodeField = value;
            }
        }
        
        public string country {
            get {
                return this.countryField;
            }
            set {
                this.countryField = value;
            }
        }
        
        public string POIName {
            get {
                return this.pOINameField;
            }
            set {
                this.pOINameField = value;
            }
        }
        
        public string POIType {
            get {
                return this.pOITypeField;
            }
            set {
                this.pOITypeField = value;
            }
        }
    }
}
