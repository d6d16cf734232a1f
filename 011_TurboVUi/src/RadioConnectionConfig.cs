/*
 * Holds connection settings as plain mutable fields: a named base with a serial variant keyed by
 * port name, an IP variant with address and numeric port, and a pairing of a connection name with
 * a role. Constructors give every field an empty or zero default.
 */
using DrabeLio.Radios.Common.DataTypes;
using DrabeLio.Core;

namespace TurboVUi
{
    public class GenericConnectionConfig
    {
        public string Name;

        public GenericConnectionConfig()
        {
            Name = "";
        }
    }

    public class SerialConnectionConfig : GenericConnectionConfig
    {
        public string Port;

        public SerialConnectionConfig()
        {
            Port = "";
        }
    }

    public class IpConnectionConfig : GenericConnectionConfig
    {
        public string IpAddress;
        public int Port;

        public IpConnectionConfig()
        {
            IpAddress = "";
            Port = 0;
        }
    }

    public class ConnectionRoleAssignment
    {
        public string ConnectionName;
        public FeatureRoles Role;

        public ConnectionRoleAssignment()
        {
            ConnectionName = "";
            // A new assignment has the System role until a caller sets another.
            Role = FeatureRoles.System;
        }
    }
}
