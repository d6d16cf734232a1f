/*
 * Holds an immutable snapshot of 18 display and function flags reported by the radio. Every
 * property has a private setter, so the values are fixed once a constructor has run. The
 * parameterless constructor leaves every flag false. The full constructor takes all 18 in
 * declaration order.
 */
using DrabeLio.Radios.Kenwood.Connectivity;

namespace DrabeLio.Radios.Kenwood.Models.Received
{
	public class Display_FuncData
	{
		/// <summary>
		/// Backing fields for the properties below; their default value is already false, so the
		/// parameterless constructor only makes that explicit.
		/// </summary>
		private bool hornAlert;
		private bool tA;
		private bool scrambler;
		private bool emergency;
		private bool dataMode;
		private bool publicAddress;
		private bool addCh;
		private bool callIcon;
		private bool monIcon;
		private bool scanIcon;
		private bool extSpIcon;
		private bool optionIcon;
		private bool auxA;
		private bool auxB;
		private bool ostIcon;
		private bool mailIcon;
		private bool zoneAddIcon;
		private bool chAddIcon;

		/// <summary>
		/// Produces an instance with every flag cleared, for use when no display data has been
		/// decoded.
		/// </summary>
		public Display_FuncData()
		{
			HornAlert = false;
			TA = false;
			Scrambler = false;
			Emergency = false;
			DataMode = false;
			PublicAddress = false;
			AddCh = false;
			CallIcon = false;
			MonIcon = false;
			ScanIcon = false;
			ExtSpIcon = false;
			OptionIcon = false;
			AuxA = false;
			AuxB = false;
			OstIcon = false;
			MailIcon = false;
			ZoneAddIcon = false;
			ChAddIcon = false;
		}
		
		/// <summary>
		/// All parameters are positional booleans of the same type, so a caller that swaps two
		/// arguments still compiles; the order must match the property list exactly, starting with
		/// HornAlert and ending with ChAddIcon.
		/// </summary>
		public Display_FuncData(bool HornAlert, bool TA, bool Scrambler, bool Emergency, bool DataMode, bool PublicAddress, bool AddCh, bool CallIcon, bool MonIcon, bool ScanIcon, bool ExtSpIcon, bool OptionIcon, bool AuxA, bool AuxB, bool OstIcon, bool MailIcon, bool ZoneAddIcon, bool ChAddIcon)
		{
			this.HornAlert = HornAlert;
			this.TA = TA;
			this.Scrambler = Scrambler;
			this.Emergency = Emergency;
			this.DataMode = DataMode;
			this.PublicAddress = PublicAddress;
			this.AddCh = AddCh;
			this.CallIcon = CallIcon;
			this.MonIcon = MonIcon;
			this.ScanIcon = ScanIcon;
			this.ExtSpIcon = ExtSpIcon;
			this.OptionIcon = OptionIcon;
			this.AuxA = AuxA;
			this.AuxB = AuxB;
			this.OstIcon = OstIcon;
			this.MailIcon = MailIcon;
			this.ZoneAddIcon = ZoneAddIcon;
			this.ChAddIcon = ChAddIcon;
		}
		/// <summary>
		/// The private setters mean the only way to change a flag is to build a new instance
		/// through the full constructor.
		/// </summary>
		public bool HornAlert { get { return hornAlert; } private set { hornAlert = value; } }
		public bool TA { get { return tA; } private set { tA = value; } }
		public bool Scrambler { get { return scrambler; } private set { scrambler = value; } }
		public bool Emergency { get { return emergency; } private set { emergency = value; } }
		public bool DataMode { get { return dataMode; } private set { dataMode = value; } }
		public bool PublicAddress { get { return publicAddress; } private set { publicAddress = value; } }
		public bool AddCh { get { return addCh; } private set { addCh = value; } }
		public bool CallIcon { get { return callIcon; } private set { callIcon = value; } }
		public bool MonIcon { get { return monIcon; } private set { monIcon = value; } }
		public bool ScanIcon { get { return scanIcon; } private set { scanIcon = value; } }
		public bool ExtSpIcon { get { return extSpIcon; } private set { extSpIcon = value; } }
		public bool OptionIcon { get { return optionIcon; } private set { optionIcon = value; } }
		public bool AuxA { get { return auxA; } private set { auxA = value; } }
		public bool AuxB { get { return auxB; } private set { auxB = value; } }
		public bool OstIcon { get { return ostIcon; } private set { ostIcon = value; } }
		public bool MailIcon { get { return mailIcon; } private set { mailIcon = value; } }
		public bool ZoneAddIcon { get { return zoneAddIcon; } private set { zoneAddIcon = value; } }
		public bool ChAddIcon { get { return chAddIcon; } private set { chAddIcon = value; } }
		/// <summary>
		/// Returns a fixed "()" and includes none of the flag values, so logging an instance shows
		/// nothing about its state.
		/// </summary>
		public override string ToString()
		{
			return "()";
		}
	}
}
