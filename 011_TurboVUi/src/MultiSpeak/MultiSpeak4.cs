namespace TurboVUi.MultiSpeak {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public class MultiSpeak {
        
        private mspObject[] itemsField;
        
        private extensions extensionsField;
        
        private documentType documentTypeField;
        
        private connectivityModel connectivityModelField;
        
        private bool connectivityModelFieldSpecified;
        
        public MultiSpeak() {
            this.documentTypeField = documentType.incremental;
        }
        
        [System.Xml.Serialization.XmlElementAttribute("assessment", typeof(assessment))]
        [System.Xml.Serialization.XmlElementAttribute("assessmentLocation", typeof(assessmentLocation))]
        [System.Xml.Serialization.XmlElementAttribute("billingAccountLoad", typeof(billingAccountLoad))]
        [System.Xml.Serialization.XmlElementAttribute("callBackList", typeof(callBackList))]
        [System.Xml.Serialization.XmlElementAttribute("capacitor", typeof(capacitor))]
        [System.Xml.Serialization.XmlElementAttribute("circuitElement", typeof(circuitElement))]
        [System.Xml.Serialization.XmlElementAttribute("CDState", typeof(CDState))]
        [System.Xml.Serialization.XmlElementAttribute("configurationGroup", typeof(configurationGroup))]
        [System.Xml.Serialization.XmlElementAttribute("connectDisconnectEvent", typeof(connectDisconnectEvent))]
        [System.Xml.Serialization.XmlElementAttribute("connectDisconnectList", typeof(connectDisconnectList))]
        [System.Xml.Serialization.XmlElementAttribute("crew", typeof(crew))]
        [System.Xml.Serialization.XmlElementAttribute("crewActionEvent", typeof(crewActionEvent))]
        [System.Xml.Serialization.XmlElementAttribute("customer", typeof(customer))]
        [System.Xml.Serialization.XmlElementAttribute("customerCall", typeof(customerCall))]
        [System.Xml.Serialization.XmlElementAttribute("customersAffectedbyOutage", typeof(customersAffectedByOutage))]
        [System.Xml.Serialization.XmlElementAttribute("customersAttachedToDevice", typeof(customersAttachedToDevice))]
        [System.Xml.Serialization.XmlElementAttribute("employee", typeof(employee))]
        [System.Xml.Serialization.XmlElementAttribute("employeeTimeRecord", typeof(employeeTimeRecord))]
        [System.Xml.Serialization.XmlElementAttribute("equipment", typeof(equipment))]
        [System.Xml.Serialization.XmlElementAttribute("feederObject", typeof(feederObject))]
        [System.Xml.Serialization.XmlElementAttribute("gpsLocation", typeof(gpsLocation))]
        [System.Xml.Serialization.XmlElementAttribute("historyLog", typeof(historyLog))]
        [System.Xml.Serialization.XmlElementAttribute("inHomeDisplay", typeof(inHomeDisplay))]
        [System.Xml.Serialization.XmlElementAttribute("inHomeDisplayBillingMessage", typeof(inHomeDisplayBillingMessage))]
        [System.Xml.Serialization.XmlElementAttribute("inHomeDisplayExchange", typeof(inHomeDisplayExchange))]
        [System.Xml.Serialization.XmlElementAttribute("inHomeDisplayGroup", typeof(inHomeDisplayGroup))]
        [System.Xml.Serialization.XmlElementAttribute("inHomeDisplayMessage", typeof(inHomeDisplayMessage))]
        [System.Xml.Serialization.XmlElementAttribute("laborCategory", typeof(laborCategory))]
        [System.Xml.Serialization.XmlElementAttribute("loadManagementEvent", typeof(loadManagementEvent))]
        [System.Xml.Serialization.XmlElementAttribute("materialItem", typeof(materialItem))]
        [System.Xml.Serialization.XmlElementAttribute("materialManagementAssembly", typeof(materialManagementAssembly))]
        [System.Xml.Serialization.XmlElementAttribute("measurement", typeof(measurement))]
        [System.Xml.Serialization.XmlElementAttribute("message", typeof(message))]
        [System.Xml.Serialization.XmlElementAttribute("meterConnectivity", typeof(meterConnectivity))]
        [System.Xml.Serialization.XmlElementAttribute("meterGroup", typeof(meterGroup))]
        [System.Xml.Serialization.XmlElementAttribute("meterGroups", typeof(meterGroups))]
        [System.Xml.Serialization.XmlElementAttribute("meterRead", typeof(meterRead))]
        [System.Xml.Serialization.XmlElementAttribute("mspDevice", typeof(mspDevice))]
        [System.Xml.Serialization.XmlElementAttribute("mspLineObject", typeof(mspLineObject))]
        [System.Xml.Serialization.XmlElementAttribute("mspSwitchingDevice", typeof(mspSwitchingDevice))]
        [System.Xml.Serialization.XmlElementAttribute("outageDetectionEvent", typeof(outageDetectionEvent))]
        [System.Xml.Serialization.XmlElementAttribute("outageEvent", typeof(outageEvent))]
        [System.Xml.Serialization.XmlElementAttribute("outageEventStatus", typeof(outageEventStatus))]
        [System.Xml.Serialization.XmlElementAttribute("outageLocation", typeof(outageLocation))]
        [System.Xml.Serialization.XmlElementAttribute("powerFactorManagementEvent", typeof(powerFactorManagementEvent))]
        [System.Xml.Serialization.XmlElementAttribute("powerMonitor", typeof(powerMonitor))]
        [System.Xml.Serialization.XmlElementAttribute("profileObject", typeof(profileObject))]
        [System.Xml.Serialization.XmlElementAttribute("readingObject", typeof(readingObject))]
        [System.Xml.Serialization.XmlElementAttribute("readingSchedule", typeof(readingSchedule))]
        [System.Xml.Serialization.XmlElementAttribute("regulator", typeof(regulator))]
        [System.Xml.Serialization.XmlElementAttribute("backgroundGraphics", typeof(backgroundGraphics))]
        [System.Xml.Serialization.XmlElementAttribute("scadaAnalog", typeof(scadaAnalog))]
        [System.Xml.Serialization.XmlElementAttribute("scadaPoints", typeof(scadaPoints))]
        [System.Xml.Serialization.XmlElementAttribute("scadaStatus", typeof(scadaStatus))]
        [System.Xml.Serialization.XmlElementAttribute("schedule", typeof(schedule))]
        [System.Xml.Serialization.XmlElementAttribute("securityLight", typeof(securityLight))]
        [System.Xml.Serialization.XmlElementAttribute("serviceLocations", typeof(serviceLocations))]
        [System.Xml.Serialization.XmlElementAttribute("spatialFeatureGroup", typeof(spatialFeatureGroup))]
        [System.Xml.Serialization.XmlElementAttribute("substationLoadControlStatus", typeof(substationLoadControlStatus))]
        [System.Xml.Serialization.XmlElementAttribute("switchingOrder", typeof(switchingOrder))]
        [System.Xml.Serialization.XmlElementAttribute("switchingSchedule", typeof(switchingSchedule))]
        [System.Xml.Serialization.XmlElementAttribute("switchingStep", typeof(switchingStep))]
        [System.Xml.Serialization.XmlElementAttribute("timesheet", typeof(timesheet))]
        [System.Xml.Serialization.XmlElementAttribute("trafficLight", typeof(trafficLight))]
        [System.Xml.Serialization.XmlElementAttribute("transformer", typeof(transformer))]
        [System.Xml.Serialization.XmlElementAttribute("truck", typeof(truck))]
        [System.Xml.Serialization.XmlElementAttribute("usage", typeof(usage))]
        [System.Xml.Serialization.XmlElementAttribute("workOrder", typeof(workOrder))]
        [System.Xml.Serialization.XmlElementAttribute("workOrderSelection", typeof(workOrderSelection))]
        [System.Xml.Serialization.XmlElementAttribute("workTicket", typeof(workTicket))]
        public mspObject[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        public extensions extensions {
            get {
                return this.extensionsField;
            }
            set {
                this.extensionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(documentType.incremental)]
        public documentType documentType {
            get {
                return this.documentTypeField;
            }
            set {
                this.documentTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public connectivityModel connectivityModel {
            get {
                return this.connectivityModelField;
            }
            set {
                this.connectivityModelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connectivityModelSpecified {
            get {
                return this.connectivityModelFieldSpecified;
            }
            set {
                this.connectivityModelFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public class connectDisconnectEvent : mspObject {
        
        private string servLocField;
        
        private string custIDField;
        
        private string gridLocationField;
        
        private string accountNumberField;
        
        private string meterIDField;
        
        private loadActionCode loadActionCodeField;
        
        private bool loadActionCodeFieldSpecified;
        
        private float powerLimitationValueField;
        
        private bool powerLimitationValueFieldSpecified;
        
        private powerLimitationUnits powerLimitationUnitsField;
        
        private bool powerLimitationUnitsFieldSpecified;
        
        private reasonCode reasonCodeField;
        
        private bool reasonCodeFieldSpecified;
        
        private float amountDueField;
        
        private bool amountDueFieldSpecified;
        
        private string meterNoField;
        
        public string servLoc {
            get {
                return this.servLocField;
            }
            set {
                this.servLocField = value;
            }
        }
        
        public string custID {
            get {
                return this.custIDField;
            }
            set {
                this.custIDField = value;
            }
        }
        
        public string gridLocation {
            get {
                return this.gridLocationField;
            }
            set {
                this.gridLocationField = value;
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
        
        public string meterID {
            get {
                return this.meterIDField;
            }
            set {
                this.meterIDField = value;
            }
        }
        
        public loadActionCode loadActionCode {
            get {
                return this.loadActionCodeField;
            }
            set {
                this.loadActionCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool loadActionCodeSpecified {
            get {
                return this.loadActionCodeFieldSpecified;
            }
            set {
                this.loadActionCodeFieldSpecified = value;
            }
        }
        
        public float powerLimitationValue {
            get {
                return this.powerLimitationValueField;
            }
            set {
                this.powerLimitationValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool powerLimitationValueSpecified {
            get {
                return this.powerLimitationValueFieldSpecified;
            }
            set {
                this.powerLimitationValueFieldSpecified = value;
            }
        }
        
        public powerLimitationUnits powerLimitationUnits {
            get {
                return this.powerLimitationUnitsField;
            }
            set {
                this.powerLimitationUnitsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool powerLimitationUnitsSpecified {
            get {
                return this.powerLimitationUnitsFieldSpecified;
            }
            set {
                this.powerLimitationUnitsFieldSpecified = value;
            }
        }
        
        public reasonCode reasonCode {
            get {
                return this.reasonCodeField;
            }
            set {
                this.reasonCodeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool reasonCodeSpecified {
            get {
                return this.reasonCodeFieldSpecified;
            }
            set {
                this.reasonCodeFieldSpecified = value;
            }
        }
        
        public float amountDue {
            get {
                return this.amountDueField;
            }
            set {
                this.amountDueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountDueSpecified {
            get {
                return this.amountDueFieldSpecified;
            }
            set {
                this.amountDueFieldSpecified = value;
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
    public class callBackList : mspObject {
        
        private string outageEventIDField;
        
        private outageStatus outageStatusField;
        
        private bool outageStatusFieldSpecified;
        
        private string outageDescriptionField;
        private ArrayOfOutageCustomerListOutageCustomerOutageCustomer[] outageCustomerListField;
        
        private message messageField;
        
        private string callBackListTypeField;
        
        public string outageEventID {
            get {
                return this.outageEventIDField;
            }
            set {
                this.outageEventIDField = value;
            }
        }
        
        public outageStatus outageStatus {
            get {
                return this.outageStatusField;
            }
            set {
                this.outageStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool outageStatusSpecified {
            get {
                return this.outageStatusFieldSpecified;
            }
            set {
                this.outageStatusFieldSpecified = value;
            }
        }
        
        public string outageDescription {
            get {
                return this.outageDescriptionField;
            }
            set {
                this.outageDescriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("outageCustomer", IsNullable=false)]
        public ArrayOfOutageCustomerListOutageCustomerOutageCustomer[] outageCustomerList {
            get {
                return this.outageCustomerListField;
            }
            set {
                this.outageCustomerListField = value;
            }
        }
        
        public message message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        public string callBackListType {
            get {
                return this.callBackListTypeField;
            }
            set {
                this.callBackListTypeField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.multispeak.org/Version_3.0")]
    public class ArrayOfOutageCustomerListOutageCustomerOutageCustomer : outageCustomer {
        
        private string servLocField;
        
        private string meterNoField;
        
        public string servLoc {
            get {
                return this.servLocField;
            }
            set {
                this.servLocField = value;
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
    public class billingAccountLoad : mspObject {
        
        private string accountNumberField;
        
        private eaLoc eaLocField;
        
        private string substationField;
        
        private string feederField;
        
        private phaseCd phaseCdField;
        
        private bool phaseCdFieldSpecified;
        
        private float kwhUseField;
        
        private bool kwhUseFieldSpecified;
        
        private long demandField;
        
        private bool demandFieldSpecified;
        
        private float hpField;
        
        private bool hpFieldSpecified;
        
        private long kvarDemandField;
        
        private bool kvarDemandFieldSpecified;
        
        private long stLiteKwhField;
        
        private bool stLiteKwhFieldSpecified;
        
        private string meterNoField;
        
        private string servTypeField;
        
        private string revenueClassField;
        
        private float kwhAdjField;
        
        private bool kwhAdjFieldSpecified;
        
        private long kwAdjField;
        
        private bool kwAdjFieldSpecified;
        
        private long xfmrKvaField;
        
        private bool xfmrKvaFieldSpecified;
        
        private string gLCodeField;
        
        private string zoneField;
        
        private PointType mapLocationField;
        
        private string gridLocationField;
        
        public string accountNumber {
            get {
                return this.accountNumberField;
            }
            set {
                this.accountNumberField = value;
            }
        }
        
        public eaLoc eaLoc {
            get {
                return this.eaLocField;
            }
            set {
                this.eaLocField = value;
            }
        }
        
        public string substation {
            get {
                return this.substationField;
            }
            set {
                this.substationField = value;
            }
        }
        
        public string feeder {
            get {
                return this.feederField;
            }
            set {
                this.feederField = value;
            }
        }
        
        public phaseCd phaseCd {
            get {
                return this.phaseCdField;
            }
            set {
                this.phaseCdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool phaseCdSpecified {
            get {
                return this.phaseCdFieldSpecified;
            }
            set {
                this.phaseCdFieldSpecified = value;
            }
        }
        
        public float kwhUse {
            get {
                return this.kwhUseField;
            }
            set {
                this.kwhUseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kwhUseSpecified {
            get {
                return this.kwhUseFieldSpecified;
            }
            set {
                this.kwhUseFieldSpecified = value;
            }
        }
        
        public long demand {
            get {
                return this.demandField;
            }
            set {
                this.demandField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool demandSpecified {
            get {
                return this.demandFieldSpecified;
            }
            set {
                this.demandFieldSpecified = value;
            }
        }
        
        public float hp {
            get {
                return this.hpField;
            }
            set {
                this.hpField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hpSpecified {
            get {
                return this.hpFieldSpecified;
            }
            set {
                this.hpFieldSpecified = value;
            }
        }
        
        public long kvarDemand {
            get {
                return this.kvarDemandField;
            }
            set {
                this.kvarDemandField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kvarDemandSpecified {
            get {
                return this.kvarDemandFieldSpecified;
            }
            set {
                this.kvarDemandFieldSpecified = value;
            }
        }
        
        public long stLiteKwh {
            get {
                return this.stLiteKwhField;
            }
            set {
                this.stLiteKwhField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool stLiteKwhSpecified {
            get {
                return this.stLiteKwhFieldSpecified;
            }
            set {
                this.stLiteKwhFieldSpecified = value;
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
        
        public string servType {
            get {
                return this.servTypeField;
            }
            set {
                this.servTypeField = value;
            }
        }
        
        public string revenueClass {
            get {
                return this.revenueClassField;
            }
            set {
                this.revenueClassField = value;
            }
        }
        
        public float kwhAdj {
            get {
                return this.kwhAdjField;
            }
            set {
                this.kwhAdjField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kwhAdjSpecified {
            get {
                return this.kwhAdjFieldSpecified;
            }
            set {
                this.kwhAdjFieldSpecified = value;
            }
        }
        
        public long kwAdj {
            get {
                return this.kwAdjField;
            }
            set {
                this.kwAdjField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kwAdjSpecified {
            get {
                return this.kwAdjFieldSpecified;
            }
            set {
                this.kwAdjFieldSpecified = value;
            }
        }
        
        public long xfmrKva {
            get {
                return this.xfmrKvaField;
            }
            set {
                this.xfmrKvaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool xfmrKvaSpecified {
            get {
                return this.xfmrKvaFieldSpecified;
            }
            set {
                this.xfmrKvaFieldSpecified = value;
            }
        }
        
        public string gLCode {
            get {
                return this.gLCodeField;
            }
            set {
                this.gLCodeField = value;
            }
        }
        
        public string zone {
            get {
                return this.zoneField;
            }
            set {
                this.zoneField = value;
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

        public string gridLocation {
            get {
                return this.gridLocationField;
            }
            set {
                this.gridLocationField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public class scadaStatus : mspObject {
        
        private qualityDescription qualityField;
        
        private bool qualityFieldSpecified;
        
        private statusIdentifier statusField;
        
        private bool statusFieldSpecified;
        
        private long changeCounterField;
        
        private bool changeCounterFieldSpecified;
        
        private System.DateTime timeStampField;
        
        private bool timeStampFieldSpecified;
        
        public qualityDescription quality {
            get {
                return this.qualityField;
            }
            set {
                this.qualityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool qualitySpecified {
            get {
                return this.qualityFieldSpecified;
            }
            set {
                this.qualityFieldSpecified = value;
            }
        }
        
        public statusIdentifier status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool statusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }
        
        public long changeCounter {
            get {
                return this.changeCounterField;
            }
            set {
                this.changeCounterField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool changeCounterSpecified {
            get {
                return this.changeCounterFieldSpecified;
            }
            set {
                this.changeCounterFieldSpecified = value;
            }
        }
        
        public System.DateTime timeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool timeStampSpecified {
            get {
                return this.timeStampFieldSpecified;
            }
            set {
                this.timeStampFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public class registrationInfo {
        
        private string registrationIDField;
        
        private string responseURLField;
        
        private string responseUserIDField;
        
        private string responsePwdField;
        
        private string mSFunctionField;
        
        private string[] methodsListField;
        
        public string registrationID {
            get {
                return this.registrationIDField;
            }
            set {
                this.registrationIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string responseURL {
            get {
                return this.responseURLField;
            }
            set {
                this.responseURLField = value;
            }
        }
        
        public string responseUserID {
            get {
                return this.responseUserIDField;
            }
            set {
                this.responseUserIDField = value;
            }
        }
        
        public string responsePwd {
            get {
                return this.responsePwdField;
            }
            set {
                this.responsePwdField = value;
            }
        }
        
        public string MSFunction {
            get {
                return this.mSFunctionField;
            }
            set {
                this.mSFunctionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("methodName", IsNullable=false)]
        public string[] methodsList {
            get {
                return this.methodsListField;
            }
            set {
                this.methodsListField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.multispeak.org/Version_3.0")]
    public class errorObject {
        
        private string objectIDField;
        
        private string errorStringField;
        
        private string nounTypeField;
        
        private System.DateTime eventTimeField;
        
        private bool eventTimeFieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string objectID {
            get {
                return this.objectIDField;
            }
            set {
                this.objectIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string errorString {
            get {
                return this.errorStringField;
            }
            set {
                this.errorStringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string nounType {
            get {
                return this.nounTypeField;
            }
            set {
                this.nounTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime eventTime {
            get {
                return this.eventTimeField;
            }
            set {
                this.eventTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool eventTimeSpecified {
            get {
                return this.eventTimeFieldSpecified;
            }
            set {
                this.eventTimeFieldSpecified = value;
            }
        }
    }
}
