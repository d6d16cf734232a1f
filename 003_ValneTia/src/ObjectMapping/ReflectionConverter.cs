using ValneTia.Common;
using ValneTia.Common.ExtensionMethods;
using ValneTia.Common.HelperObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace ValneTia.ObjectMapping
{
    /// <summary>
    /// A type converter that uses reflection.
    /// </summary>
    public class ReflectionConverter
    {
        #region "Member Variables"

        private IObjectMapper objectMapper;
        private List<ICustomNestedTypeConverter> customTypeConverters;

        #endregion

        #region "Properties"

        /// <summary>
        /// Gets or sets the object mapper.
        /// </summary>
        /// <value>
        /// The object mapper.
        /// </value>
        protected IObjectMapper ObjectMapper
        {
            get { return objectMapper; }
            set { objectMapper = value; }
        }

        /// <summary>
        /// Gets or sets the custom type converters.
        /// </summary>
        /// <value>
        /// The custom type converters.
        /// </value>
        protected List<ICustomNestedTypeConverter> CustomTypeConverters
        {
            get { return customTypeConverters; }
            set { customTypeConverters = value; }
        }

        #endregion

        #region "Constructor"

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionConverter"/> class.
        /// </summary>
        /// <param name="mapper">The mapper.</param>
        public ReflectionConverter(IObjectMapper mapper)
        {
            ObjectMapper = mapper;
            CustomTypeConverters = new List<ICustomNestedTypeConverter>();
        }

        #endregion

        #region "Type conversion"

        /// <summary>
        /// Converts to an object that is type of the mapped object.
        /// </summary>
        /// <typeparam name="TMappedObjectType">The type of mapped object.</typeparam>
        /// <typeparam name="TSourceObjectType">The type of source object.</typeparam>
        /// <param name="sourceObject">The source object.</param>
        /// <returns></returns>
        public TMappedObjectType ConvertToMappedObject<TMappedObjectType, TSourceObjectType>(TSourceObjectType sourceObject)
        {
            // Create the resulting object
            var instance = (TMappedObjectType)ValneTia.PCLHelpers.PrivateActivator.CreateInstance(typeof(TMappedObjectType), true);

            // Use that generaic object as a return type
            FillCorrespondingMappedObject<TMappedObjectType, TSourceObjectType>(instance, sourceObject);

            return instance;
        }

        /// <summary>
        /// Fills the corresponding mapped object.
        /// </summary>
        /// <typeparam name="TMappedObjectType">The type of the mapped object.</typeparam>
        /// <typeparam name="TSourceObjectType">The type of the source object.</typeparam>
        /// <param name="sourceObject">The source object.</param>
        /// <param name="mappedObject">The mapped object.</param>
        /// <exception cref="System.ArgumentNullException">sourceObject</exception>
        public void FillCorrespondingMappedObject<TMappedObjectType, TSourceObjectType>(TMappedObjectType mappedObject, TSourceObjectType sourceObject)
        {
            // Check for empty source object
            if (sourceObject == null)
                throw new ArgumentNullException("sourceObject");

            // Create the resulting object
            if (mappedObject == null)
                mappedObject = (TMappedObjectType)Activator.CreateInstance(typeof(TMappedObjectType));

            // Determine if we are converting to or from the mapped object
            var mappingDirection = ObjectMapper.DetermineObjectMappingDirection(typeof(TSourceObjectType), typeof(TMappedObjectType));
            Type workingType;
            Func<object, MemberInfo, object> getValueSnippit;
            Action<object, object, MemberInfo> setValueSnippit;
            // In MapTo the members of the mapped object drive the loop, and values are read
            // through the map and written onto the roadmap object. In the other direction the
            // members of the source drive the loop and values are written through the map.
            if (ObjectMappingDirection.MapTo == mappingDirection)
            {
                workingType = mappedObject.GetType();
                getValueSnippit = GetValueFromMappedObjectForProperty;
                setValueSnippit = SetValueOnRoadmapObjectForProperty;
            }
            else
            {
                workingType = sourceObject.GetType();
                getValueSnippit = GetValueFromRoadmapObjectForProperty;
                setValueSnippit = SetValueOnMappedObjectForProperty;
            }

            //Get a list of all the property info and fields we need to work with
            var workingMemberInfo = new List<MemberInfo>();
            workingMemberInfo.AddRange(workingType.GetProperties());
            workingMemberInfo.AddRange(workingType.GetFields(BindingFlags.Public | BindingFlags.Instance));

            // Members marked with IgnoreObjectPropertyMappingAttribute, including inherited ones,
            // are left out of the copy in both directions.
            var itemInfoCollection = workingMemberInfo.Where(s => s.GetCustomAttributes(typeof(IgnoreObjectPropertyMappingAttribute), true).Length == 0).
                ToArray();

            //Loop over all the types in the updated item
            foreach (var itemInfo in itemInfoCollection)
            {
                // Get item's underlying type
                var itemInfoType = itemInfo.GetUnderlyingType();

                // Get the source object's corresponding data for the current property (cannot beb null)
                var valueFromSourceObject = getValueSnippit(sourceObject, itemInfo);
                // Null source values are skipped, so the target member keeps whatever value it
                // already had and is never cleared.
                if (valueFromSourceObject == null)
                    continue;

                // Get the value on the source object
                object convertedValue = null;
                var customNestedTypeConverter = GetCustomConverterForType(itemInfoType);

                // Arrays and lists are checked before custom converters, so a collection type is
                // never passed whole to a nested converter; its items are converted one by one
                // instead.
                if (DetermineIfTypeIsArray(itemInfoType) || DetermineIfTypeIsList(itemInfoType))
                {
                    // Get a list
                    convertedValue = CreateListFromSourceForPropertyUsingMapping((IList)valueFromSourceObject, itemInfo, mappingDirection);
                }
                else if (customNestedTypeConverter != null)
                {
                    // Determine real underlying type
                    var innerMapInfo = (mappingDirection == ObjectMappingDirection.MapTo)
                                    ? new[] { itemInfo }
                                    : ObjectMapper.MapFieldFromRoadmapObjectToObject(itemInfo);

                    // Get last element 
                    var propertyInfoOfMappedObject = innerMapInfo != null ? innerMapInfo.LastOrDefault() : null;

                    // Convert the nested element
                    convertedValue = (mappingDirection == ObjectMappingDirection.MapTo)
                                    ? customNestedTypeConverter.ConvertToNestedType(propertyInfoOfMappedObject.GetUnderlyingType(), valueFromSourceObject)
                                    : customNestedTypeConverter.ConvertFromNestedType(valueFromSourceObject);
                }
                else if (valueFromSourceObject != null)
                {
                    // No conversion necessary
                    convertedValue = valueFromSourceObject;
                }

                //Set the value on the opposite object
                setValueSnippit(convertedValue, mappedObject, itemInfo);
            }
        }

        /// <summary>
        /// Utility method to get the value from the roadmap object for a property/field.
        /// </summary>
        /// <param name="roadmapObject">The roadmap object.</param>
        /// <param name="roadmapPropertyInfo">The property information.</param>
        /// <returns></returns>
        private object GetValueFromRoadmapObjectForProperty(object roadmapObject, MemberInfo roadmapPropertyInfo)
        {
            return roadmapPropertyInfo.GetValueOfCorrespondingObject(roadmapObject);
        }

        /// <summary>
        /// Utility method to get the value from the mapped object for a property/field.
        /// </summary>
        /// <param name="mappedObject">The mapped object.</param>
        /// <param name="roadmapPropertyInfo">The property information.</param>
        /// <returns></returns>
        private object GetValueFromMappedObjectForProperty(object mappedObject, MemberInfo roadmapPropertyInfo)
        {
            object retVal = null;
            var mapFields = ObjectMapper.MapFieldFromObjectToRoadmapObject(roadmapPropertyInfo);
            // An empty or null map yields null, and the caller then skips that member.
            if (mapFields != null && mapFields.Length > 0)
                retVal = ObjectMapper.GetValueFromMappedObjectProperty(mappedObject, mapFields);
            return retVal;
        }

        /// <summary>
        /// Utility method to set the value on the roadmap object for a property/field.
        /// </summary>
        /// <param name="value">The SourceObject value.</param>
        /// <param name="roadmapObject">The roadmap object.</param>
        /// <param name="roadmapPropertyInfo">The property information.</param>
        private void SetValueOnRoadmapObjectForProperty(object value, object roadmapObject, MemberInfo roadmapPropertyInfo)
        {
            roadmapPropertyInfo.SetValueOfCorrespondingObject(roadmapObject, value);
        }

        /// <summary>
        /// Utility method to set the value on the mapped object for a property/field.
        /// </summary>
        /// <param name="value">The SourceObject value.</param>
        /// <param name="mappedObject">The mapped object.</param>
        /// <param name="roadmapPropertyInfo">The property information.</param>
        private void SetValueOnMappedObjectForProperty(object value, object mappedObject, MemberInfo roadmapPropertyInfo)
        {
            var mapFields = ObjectMapper.MapFieldFromRoadmapObjectToObject(roadmapPropertyInfo);
            if (mapFields != null)
                ObjectMapper.SetValueOnMappedObjectProperty(mappedObject, mapFields, value);
        }

        /// <summary>
        /// Utility method to create a list object of the correct type and strongly typed contents.
        /// </summary>
        /// <param name="listFromSource">The list from source.</param>
        /// <param name="roadmapPropertyInfo">The property information.</param>
        /// <param name="mappingDirection">The mapping direction.</param>
        /// <returns></returns>
        private IList CreateListFromSourceForPropertyUsingMapping(IList listFromSource, MemberInfo roadmapPropertyInfo, ObjectMappingDirection mappingDirection)
        {
            IList retVal = null;

            // Determine the mapping to use
            var mapInfo = (mappingDirection == ObjectMappingDirection.MapTo)
                                ? new[] { roadmapPropertyInfo }
                                : ObjectMapper.MapFieldFromRoadmapObjectToObject(roadmapPropertyInfo);

            // Use the last info from the map to get the type
            var mappedTypeInfo = mapInfo != null ? mapInfo.LastOrDefault() : null;
            // The last member of the map path decides the target collection type. A roadmap member
            // may be a different collection type from the member it maps to.
            if (mappedTypeInfo != null)
            {
                // Determine the list type differences (will all use IList<T>)
                var sourceListItemType = GenericsHelper.GetArgumentTypeFromGenericInterface(roadmapPropertyInfo.GetUnderlyingType(), typeof(IList<>));
                var mappedListItemType = GenericsHelper.GetArgumentTypeFromGenericInterface(mappedTypeInfo.GetUnderlyingType(), typeof(IList<>));

                // Fill an array of the mapped types
                var workingListArray = Array.CreateInstance(mappedListItemType, listFromSource.Count);
                var customNestedTypeConverter = GetCustomConverterForType(sourceListItemType);
                if (customNestedTypeConverter != null)
                {
                    // Create array of the mapped type
                    workingListArray = Array.CreateInstance(mappedListItemType, listFromSource.Count);

                    // Convert using the custom converter
                    for (var index = 0; index < listFromSource.Count; index++)
                    {
                        var convertedValue = (mappingDirection == ObjectMappingDirection.MapTo)
                                             ? customNestedTypeConverter.ConvertToNestedType(mappedListItemType, listFromSource[index])
                                             : customNestedTypeConverter.ConvertFromNestedType(listFromSource[index]);
                        workingListArray.SetValue(convertedValue, index);
                    }
                }
                else
                {
                    // Simple typed array
                    for (var index = 0; index < listFromSource.Count; index++)
                    {
                        workingListArray.SetValue(listFromSource[index], index);
                    }
                }

                // Create a list of the type of the mapped property (which may not be a List<T>!)
                var mappedItemType = GenericsHelper.GetArgumentTypeFromGenericInterface(mappedTypeInfo.GetUnderlyingType(), typeof(IList<>));
                // An array target takes the working array as it is; any other list type is built
                // from its constructor that takes the array.
                if (mappedTypeInfo.GetUnderlyingType().IsArray)
                {
                    retVal = workingListArray;
                }
                else
                {
                    var readOnlyCollectionType = typeof(ReadOnlyCollection<>).MakeGenericType(mappedItemType);
                    if (!mappedTypeInfo.GetUnderlyingType().IsAssignableFrom(readOnlyCollectionType))
                        retVal = (IList)Activator.CreateInstance(mappedTypeInfo.GetUnderlyingType(), new object[] { workingListArray });
                    else
                        retVal = (IList)Activator.CreateInstance(readOnlyCollectionType, new object[] { workingListArray });
                }
            }
            return retVal;
        }

        /// <summary>
        /// Utility method to determine if a type is a List or IList.
        /// </summary>
        /// <param name="type">The type to test.</param>
        /// <returns></returns>
        private bool DetermineIfTypeIsList(Type type)
        {
            // An array also implements IList, so this check is true for arrays as well.
            return typeof(IList).IsAssignableFrom(type);
        }

        /// <summary>
        /// Utility method to determine if a type is an array.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private bool DetermineIfTypeIsArray(Type type)
        {
            return type.IsArray;
        }

        /// <summary>
        /// Utility method to get a custom converter for the passed in type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private ICustomNestedTypeConverter GetCustomConverterForType(Type type)
        {
            // Get custom converter if exists
            ICustomNestedTypeConverter retVal = null;
            // The first converter that claims the type wins, so the order of the list sets
            // priority. The nested mapped-object converter is added first by
            // AttributeMappingConverter.
            foreach (var converter in CustomTypeConverters)
            {
                if (converter.DetermineIfTypeIsSpecifiedNestedType(type))
                {
                    retVal = converter;
                    break;
                }
            }
            return retVal;
        }

        #endregion
    }
}
