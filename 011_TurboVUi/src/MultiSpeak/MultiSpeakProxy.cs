// The project's generated MultiSpeak 3.0 web-service proxy (wsdl.exe output), which is missing:
// the SOAP client and the AVL types that the gateway fills are written with the members it
// uses; the other types that the generated files name carry no members here (nothing reads them).
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TurboVUi.MultiSpeak
{
    /// <summary>
    /// The binding name and namespace tie this client to the GIS server's SOAP binding;
    /// SoapHttpClientProtocol posts each call over HTTP to its Url property.
    /// </summary>
    [WebServiceBinding(Name = "GIS_ServerSoap", Namespace = "http://www.multispeak.org/Version_3.0")]
    public class GIS_Client : SoapHttpClientProtocol
    {
        /// <summary>
        /// The SoapHeader attribute below names this field, so its header goes out with each call
        /// and, being InOut, is replaced by the header in the reply.
        /// </summary>
        public MultiSpeakMsgHeader MultiSpeakMsgHeaderValue;

        /// <summary>
        /// Tells the GIS server of changed vehicle locations; it answers the ones it refused.
        /// </summary>
        [SoapHeader("MultiSpeakMsgHeaderValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.multispeak.org/Version_3.0/AVLChangedNotification", RequestNamespace = "http://www.multispeak.org/Version_3.0", ResponseNamespace = "http://www.multispeak.org/Version_3.0", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public errorObject[] AVLChangedNotification(AVLLocation[] changedAVLs)
        {
            // Invoke finds this method by name and reads its SOAP attributes to build a wrapped,
            // literal request holding the array. It returns the reply's values in an object array
            // whose first element is the return value; a SOAP fault surfaces as SoapException.
            return (errorObject[])Invoke("AVLChangedNotification", new object[] { changedAVLs })[0];
        }
    }

    /// <summary>
    /// Sent as a SOAP header element in the MultiSpeak namespace; IsNullable false keeps a null
    /// value from being written as a nil element.
    /// </summary>
    [XmlType(Namespace = "http://www.multispeak.org/Version_3.0")]
    [XmlRoot(Namespace = "http://www.multispeak.org/Version_3.0", IsNullable = false)]
    public class MultiSpeakMsgHeader : SoapHeader
    {
        /// <summary>
        /// Each header field is written as an attribute of the header element, and a null string is
        /// simply left out.
        /// </summary>
        [XmlAttribute] public string Version;
        [XmlAttribute] public string UserID;
        [XmlAttribute] public string Pwd;
        [XmlAttribute] public string AppName;
        [XmlAttribute] public string AppVersion;
        [XmlAttribute] public string Company;
    }

    /// <summary>
    /// Common base of the data types: four attributes and one comments child element, which every
    /// subclass inherits.
    /// </summary>
    [XmlType(Namespace = "http://www.multispeak.org/Version_3.0")]
    public class mspObject
    {
        /// <summary>
        /// These attributes appear on every derived element, vehicle and the empty classes below
        /// included.
        /// </summary>
        [XmlAttribute] public string objectID;
        [XmlAttribute] public string verb;
        [XmlAttribute] public string errorString;
        [XmlAttribute] public string utility;
        /// <summary>
        /// With no attribute, comments is written as a child element rather than an attribute.
        /// </summary>
        public string comments;
    }

    /// <summary>
    /// The array of these is what AVLChangedNotification sends. It does not derive from mspObject,
    /// so it carries none of the shared attributes.
    /// </summary>
    [XmlType(Namespace = "http://www.multispeak.org/Version_3.0")]
    public class AVLLocation
    {
        public string AVLID;
        /// <summary>
        /// The vehicle element carries the mspObject attributes plus its own name and AVLID.
        /// </summary>
        public vehicle vehicle;
        /// <summary>
        /// Written as a wrapper element with one child per entry; IsNullable false makes the
        /// serializer skip null entries instead of writing nil ones.
        /// </summary>
        [XmlArrayItem(IsNullable = false)] public AVLEvent[] AVLEvent;
    }

    [XmlType(Namespace = "http://www.multispeak.org/Version_3.0")]
    public class vehicle : mspObject
    {
        /// <summary>
        /// Both fields become child elements of vehicle.
        /// </summary>
        public string name;
        /// <summary>
        /// This AVLID is separate from AVLLocation's own AVLID; the serializer writes each where it
        /// is set.
        /// </summary>
        public string AVLID;
    }

    /// <summary>
    /// Follows the serializer's Specified pattern: each value-type field is written only when its
    /// companion flag is true, and reading sets the flag when the element is present.
    /// </summary>
    [XmlType(Namespace = "http://www.multispeak.org/Version_3.0")]
    public class GPS
    {
        public bool GPSValidity;
        /// <summary>
        /// XmlIgnore keeps the flag itself off the wire; left false, GPSValidity is omitted even
        /// when it is true.
        /// </summary>
        [XmlIgnore] public bool GPSValiditySpecified;
        public float latitude;
        /// <summary>
        /// A position must set latitudeSpecified and longitudeSpecified, or the coordinates are
        /// left out of the request.
        /// </summary>
        [XmlIgnore] public bool latitudeSpecified;
        public float longitude;
        [XmlIgnore] public bool longitudeSpecified;
    }

    /// <summary>
    /// Each enum here has a single member, so its member name is the only value the serializer can
    /// write for it.
    /// </summary>
    public enum connectivityModel { Item0 }
    /// <summary>
    /// incremental is the only documentType value available.
    /// </summary>
    public enum documentType { incremental }
    public enum loadActionCode { Item0 }
    public enum mspPhase { Item0 }
    public enum ohSecondaryLineSecondaryType { Item0 }
    public enum outageStatus { Item0 }
    public enum phaseCd { Item0 }
    public enum powerLimitationUnits { Item0 }
    public enum qualityDescription { Item0 }
    public enum reasonCode { Item0 }
    public enum statusIdentifier { Item0 }
    public enum ugSecondaryLineUGSecType { Item0 }
    public enum unitActn { Item0 }
    public enum waterNameplateDriveType { Item0 }
    public enum waterNameplateFluidType { Item0 }
    public enum waterNameplateInstallType { Item0 }
    /// <summary>
    /// The empty partial classes after this enum inherit mspObject's attributes; partial lets other
    /// declarations add members to them.
    /// </summary>
    public enum waterNameplatePipeSize { Item0 }

    public partial class CDState : mspObject { }
    public partial class ItemsChoiceType3 : mspObject { }
    public partial class LineStringType : mspObject { }
    public partial class PointType : mspObject { }
    public partial class PolygonType : mspObject { }
    public partial class assessment : mspObject { }
    public partial class assessmentLocation : mspObject { }
    public partial class backgroundGraphics : mspObject { }
    public partial class breaker : mspObject { }
    public partial class capacitor : mspObject { }
    public partial class capacitorBank : mspObject { }
    public partial class circuitElement : mspObject { }
    public partial class configurationGroup : mspObject { }
    public partial class connectDisconnectList : mspObject { }
    public partial class crew : mspObject { }
    public partial class crewActionEvent : mspObject { }
    public partial class customer : mspObject { }
    public partial class customerCall : mspObject { }
    public partial class customersAffectedByOutage : mspObject { }
    public partial class customersAttachedToDevice : mspObject { }
    public partial class eaLoc : mspObject { }
    public partial class electricNameplate : mspObject { }
    public partial class employee : mspObject { }
    public partial class employeeTimeRecord : mspObject { }
    public partial class equipment : mspObject { }
    public partial class extensions : mspObject { }
    public partial class extensionsItem : mspObject { }
    public partial class feederObject : mspObject { }
    public partial class fuse : mspObject { }
    public partial class genericAnnotationFeature : mspObject { }
    public partial class gpsLocation : mspObject { }
    public partial class graphicSymbol : mspObject { }
    public partial class historyLog : mspObject { }
    public partial class inHomeDisplay : mspObject { }
    public partial class inHomeDisplayBillingMessage : mspObject { }
    public partial class inHomeDisplayGroup : mspObject { }
    public partial class inHomeDisplayMessage : mspObject { }
    public partial class laborCategory : mspObject { }
    public partial class loadManagementDevice : mspObject { }
    public partial class loadManagementEvent : mspObject { }
    public partial class materialItem : mspObject { }
    public partial class materialManagementAssembly : mspObject { }
    public partial class measurement : mspObject { }
    public partial class measurementDevice : mspObject { }
    public partial class message : mspObject { }
    public partial class meter : mspObject { }
    public partial class meterConnectivity : mspObject { }
    public partial class meterGroup : mspObject { }
    public partial class meterGroups : mspObject { }
    public partial class meterRead : mspObject { }
    public partial class mspDevice : mspObject { }
    public partial class mspLoadGroup : mspObject { }
    public partial class mspMeter : mspObject { }
    public partial class mspOverCurrentDevice : mspObject { }
    public partial class mspPointObject : mspObject { }
    public partial class mspSwitchingDevice : mspObject { }
    public partial class nodeIdentifier : mspObject { }
    public partial class objectRef : mspObject { }
    public partial class outageCustomer : mspObject { }
    public partial class outageDetectionDevice : mspObject { }
    public partial class outageDetectionEvent : mspObject { }
    public partial class outageEvent : mspObject { }
    public partial class outageEventStatus : mspObject { }
    public partial class outageLocation : mspObject { }
    public partial class overcurrentDeviceBank : mspObject { }
    public partial class pole : mspObject { }
    public partial class powerFactorManagementEvent : mspObject { }
    public partial class powerMonitor : mspObject { }
    public partial class powerSystemDevice : mspObject { }
    public partial class premise : mspObject { }
    public partial class primaryCabinet : mspObject { }
    public partial class profileObject : mspObject { }
    public partial class readingObject : mspObject { }
    public partial class readingSchedule : mspObject { }
    public partial class receivedElectricMeter : mspObject { }
    public partial class recloser : mspObject { }
    public partial class regulator : mspObject { }
    public partial class regulatorBank : mspObject { }
    public partial class riser : mspObject { }
    public partial class scadaAnalog : mspObject { }
    public partial class scadaPoints : mspObject { }
    public partial class schedule : mspObject { }
    public partial class secondaryJunctionBox : mspObject { }
    public partial class sectionalizer : mspObject { }
    public partial class securityLight : mspObject { }
    public partial class serviceLocation : mspObject { }
    public partial class serviceLocations : mspObject { }
    public partial class streetLight : mspObject { }
    public partial class substation : mspObject { }
    public partial class substationLoadControlStatus : mspObject { }
    public partial class switchDeviceBank : mspObject { }
    public partial class switchingOrder : mspObject { }
    public partial class switchingSchedule : mspObject { }
    public partial class switchingStep : mspObject { }
    public partial class telemetry : mspObject { }
    public partial class timesheet : mspObject { }
    public partial class transformer : mspObject { }
    public partial class transformerBank : mspObject { }
    public partial class truck : mspObject { }
    public partial class usage : mspObject { }
    public partial class utilityInfo : mspObject { }
    public partial class workOrder : mspObject { }
    public partial class workOrderSelection : mspObject { }
    public partial class workTicket : mspObject { }
}
