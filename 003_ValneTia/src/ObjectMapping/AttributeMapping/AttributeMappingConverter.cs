/*
 * Finds and caches, per result type, an AttributeRoadmap built from the full and partial roadmaps
 * that map to that type within one namespace of one assembly. The constructor hands the namespace
 * and assembly to an AttributeMapper for the base ReflectionConverter and registers a
 * NestedMappedObjectConverter that points back at this converter. GetMapsForResultType builds each
 * roadmap once under a lock and returns the cached instance afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneTia.Common;
using System.Reflection;

namespace ValneTia.ObjectMapping.AttributeMapping
{
    public class AttributeMappingConverter : ReflectionConverter
    {
        #region "Member variables"
        private string roadmapNamespaceName;
        private Assembly roadmapAssembly;
        /// <summary>
        /// Keyed by result type, filled only by GetMapsForResultType and touched only while mapLock
        /// is held.
        /// </summary>
        private Dictionary<Type, AttributeRoadmap> mapCache;
        private readonly Object mapLock = new Object();
        #endregion

        #region "Constructor"

        public AttributeMappingConverter(string roadmapNamespaceName, Assembly roadmapAssembly) :
            base(new AttributeMapper(roadmapNamespaceName, roadmapAssembly))
        {
            this.roadmapNamespaceName = roadmapNamespaceName;
            this.roadmapAssembly = roadmapAssembly;

            // Create the cache of maps
            mapCache = new Dictionary<Type, AttributeRoadmap>();

            //Add Attribute specific custom type converters
            CustomTypeConverters.Add(new NestedMappedObjectConverter(this));
        }

        /// <summary>
        /// Caller converters are appended after the nested converter, and GetCustomConverterForType
        /// takes the first match, so the nested converter wins when both accept a type.
        /// </summary>
        public AttributeMappingConverter(string roadmapNamespaceName, Assembly roadmapAssembly, List<ICustomNestedTypeConverter> customConverters) :
            this(roadmapNamespaceName, roadmapAssembly)
        {
            if (customConverters != null)
                CustomTypeConverters.AddRange(customConverters);
        }
        #endregion

        /// <summary>
        /// Retrieves the maps between types from the roadmaps in the roadmap namespace.
        /// </summary>
        /// <param name="mapResultType">The map result type.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Unable to convert to type ' + mapResultType.FullName + ' because no objects are mapped to it.</exception>
        public AttributeRoadmap GetMapsForResultType(Type mapResultType)
        {
            AttributeRoadmap retVal = null;

            // Check, build and add run under one lock so two threads asking for the same new type
            // cannot both reach Add, which would throw on the duplicate key.
            lock (mapLock)
            {
                // Check in cache
                if (!mapCache.ContainsKey(mapResultType))
                {
                    var sourceMaps = AttributeRoadmapHelper.GetAllRoadmapsMappedToTypeInNamespace(mapResultType, this.roadmapNamespaceName, this.roadmapAssembly);
                    var partialSourceMaps = AttributeRoadmapHelper.GetAllPartialRoadmapsMappedToTypeInNamespace(mapResultType, this.roadmapNamespaceName, this.roadmapAssembly);

                    // Nothing is cached on failure, so every later call for this type searches
                    // again and throws again.
                    if (sourceMaps.Count == 0 && partialSourceMaps.Count == 0)
                        throw new Exception("Unable to convert to type '" + mapResultType.FullName + "' because no objects are mapped to it.");

                    var attributeMap = new AttributeRoadmap(mapResultType, sourceMaps, partialSourceMaps);
                    mapCache.Add(mapResultType, attributeMap);
                }

                retVal = mapCache[mapResultType];

            }
            return retVal;
        }
    }
}
