/*
 * Holds a firmware version as three integers and prints it in dotted form; the nested Builder
 * parses dotted text back into a version.
 */
using System;

namespace DrabeLio.Core.ApplicationModels.Objects
{
    /// <summary>
    /// A firmware version "major.minor.build".
    /// </summary>
    public class FirmwareVersion
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }
        public int BuildNum { get; private set; }

        public FirmwareVersion(int major, int minor, int buildNum)
        {
            Major = major;
            Minor = minor;
            BuildNum = buildNum;
        }

        /// <summary>
        /// Always prints all three parts, so a version built from "4" reads "4.0.0".
        /// </summary>
        public override string ToString()
        {
            return Major + "." + Minor + "." + BuildNum;
        }

        public class Builder
        {
            readonly string text;

            public Builder(string text)
            {
                this.text = text;
            }

            /// <summary>
            /// Missing parts become 0, so "2.5" gives 2.5.0, and any part after the third is
            /// ignored. Convert.ToInt32 throws FormatException on a part that is not a number,
            /// including the empty part in "2..1".
            /// </summary>
            public FirmwareVersion Build()
            {
                string[] parts = text.Split('.');
                return new FirmwareVersion(Convert.ToInt32(parts[0]), parts.Length > 1 ? Convert.ToInt32(parts[1]) : 0, parts.Length > 2 ? Convert.ToInt32(parts[2]) : 0);
            }
        }
    }
}

// Namespaces that using lines name and that hold no types.
namespace DrabeLio.Core { }
namespace DrabeLio.Radios.Common.IO { }
namespace DrabeLio.Radios.Kenwood.Events { }
namespace DrabeLio.Radios.Kenwood.Parsers { }
namespace DrabeLio.Radios.Kenwood.Protocol.BasePackets { }
namespace DrabeLio.Radios.Kenwood.DataTypes.EncodeDataTypes { }
namespace RalsaLor { }
