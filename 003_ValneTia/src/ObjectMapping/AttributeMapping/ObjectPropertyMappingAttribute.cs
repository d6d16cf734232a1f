using System;

namespace ValneTia.ObjectMapping.AttributeMapping
{
    /// <summary>
    /// Used to specifiy an explicit field/object name to map between <see cref="Object"/> properties to database tables,
    /// columns or stored procedures.
    /// <para>You must use this attribute for every property that should be mapped to a database representation.</para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ObjectPropertyMappingAttribute : Attribute
    {
        /// <summary>
        /// Constructor for the <see cref="ObjectPropertyMappingAttribute"/>.
        /// </summary>
        /// <param name="propertyName">The name of the property or field as in the underlying <see cref="System.Data.Odbc.OdbcDataReader"/> 
        /// <para>This also requires that each collection type T has a <see cref="ObjectPropertyMappingAttribute"/>.</para>
        /// </param>
        public ObjectPropertyMappingAttribute(string propertyName)
        {
            // PropertyName is stored exactly as passed, with no null or empty check, so the
            // mapping code receives whatever name the attribute was declared with.
            PropertyName = propertyName;
        }

        /// <summary>
        /// Constructor for the <see cref="ObjectPropertyMappingAttribute"/>.
        /// </summary>
        /// <param name="propertyName">The name of the property or field as in the underlying <see cref="System.Data.Odbc.OdbcDataReader"/> 
        ///  <para> This also requires that each collection type T has a <see cref="ObjectPropertyMappingAttribute"/>.</para>
        /// </param>
        /// <param name="hasOwnMapping"><see cref="Boolean"/> value indicating if a <see cref="ObjectPropertyMappingAttribute"/> has to be availible for the underlying <see cref="Type"/>.
        /// </param>
        public ObjectPropertyMappingAttribute(string propertyName, bool hasOwnMapping)
        {
            // The single-argument constructor never sets HasOwnMapping, so it keeps the bool
            // default of false; only this overload can make it true.
            PropertyName = propertyName;
            // This flag is stored as given and is not checked against the member's type here, so
            // any rule about the nested type carrying its own mappings is left to the code that
            // reads the attribute.
            HasOwnMapping = hasOwnMapping;
        }

        /// <summary>
        /// Gets or sets the property name which will be used as an identifier for object mapping during runtime.
        /// </summary>
        /// <value>
        /// The name of the property.
        /// </value>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Indicates if the <see cref="Type"/> has <see cref="ObjectPropertyMappingAttribute"/> for all of its properties.
        /// </summary>
        /// <value><c>true</c> if one or more <see cref="ObjectPropertyMappingAttribute"/> is present; otherwise, <c>false</c>.
        /// </value>
        public bool HasOwnMapping { get; private set; }
    }
}
