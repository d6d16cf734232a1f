/*
 * Wraps a System.Net.IPAddress. TryParse is the only way to build one, so every instance holds an
 * address that parsed successfully, and ToString returns that address's standard text form.
 */
namespace ValneTia.Networking
{
    /// <summary>
    /// An IP address as text that parses as one.
    /// </summary>
    public class IPAddress
    {
        readonly System.Net.IPAddress address;

        IPAddress(System.Net.IPAddress address)
        {
            this.address = address;
        }

        public static bool TryParse(string text, out IPAddress result)
        {
            System.Net.IPAddress parsed;
            result = System.Net.IPAddress.TryParse(text, out parsed) ? new IPAddress(parsed) : null;
            return result != null;
        }

        public override string ToString()
        {
            return address.ToString();
        }
    }
}
