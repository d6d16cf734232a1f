using System.IO;
using System.Reflection;

namespace ValneTia.Common
{
    public class ResourceManager
    {
        /// <summary>
        /// Gets a resource from the assembly as a stream.
        /// </summary>
        /// <param name="resource_name"></param>
        /// <returns></returns>
        public static Stream GetResource(string resource_name)
        {
            // The name is used exactly as given, and the caller's assembly is searched rather than
            // this library's.
            Assembly assembly = Assembly.GetCallingAssembly();
            return (assembly.GetManifestResourceStream(resource_name));
        }

        /// <summary>
        /// Gets a resource from the calling assembly as text.
        /// </summary>
        /// <param name="resource_name"></param>
        /// <returns></returns>
        public static string GetResourceText(string resource_name)
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            // Unlike GetResource, the assembly's simple name and a dot are put in front of the given
            // name here.
            Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + '.' + resource_name);
            var reader = new StreamReader(stream);
            string text = reader.ReadToEnd();
            return text;
        }
    }
}
