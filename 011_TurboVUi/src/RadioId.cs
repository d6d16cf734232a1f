/*
 * Radio identifier whose id, type and display type are set only by a constructor; the default is
 * id 0, Default type and None display.
 */
namespace TurboVUi
{
	public class RadioId
	{
		public uint Id { get; private set; }
		public RadioIdDisplayType DisplayType { get; private set; }
		public RadioIdType IdType { get; private set; }

		public RadioId()
		{
			Id = 0;
			IdType = RadioIdType.Default;
			DisplayType = RadioIdDisplayType.None;
		}

		public RadioId(uint id, RadioIdType idType, RadioIdDisplayType displayType)
		{
			Id = id;
			IdType = idType;
			DisplayType = displayType;
		}
	}
}
