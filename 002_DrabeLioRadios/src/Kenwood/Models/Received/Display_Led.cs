/*
 * Holds an LED color that cannot change after construction and defaults to None when none is
 * given. ToString returns the enum member's name, such as "Green".
 */
namespace DrabeLio.Radios.Kenwood.Models.Received
{
    public class Display_Led
    {
        public enum LedColor
        {
            None,
            Red,
            Green,
            Orange
        }

        public Display_Led()
        {
            this.Color = LedColor.None;
        }

        public Display_Led(LedColor color)
        {
            this.Color = color;
        }

        public LedColor Color { get; private set; }

        public override string ToString()
        {
            return Color.ToString();
        }
    }
}
