/*
 * Finds plugin classes by scanning the program's folder and subfolders for matching executables,
 * loading each and keeping exported classes marked with Descriptor, then appending VirtualBlock.
 * GetType rebuilds that list on every call. Beep plays a warning sound, throttled through the
 * shared threshold_time timestamp.
 */
namespace CYVENIA.Meteo.Container
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Archive.Sone;
    using System.Media;
    using System.Linq;

    static class Custom
    {
        /// <summary>
        /// Folder of the assembly holding Custom; it is the root of the scan.
        /// </summary>
        static string EntryDirectory = System.IO.Path.GetDirectoryName(typeof(Custom).Assembly.Location);

        /// <summary>
        /// Получить все типы из папки программы и вложенных подпапок
        /// </summary>
        public static List<System.Type> GetTypes()
        {
            List<Type> result = GetTypes(String.Format(@"{0}", EntryDirectory));
            // VirtualBlock is added after the scan, without the Descriptor or duplicate checks.
            result.Add(new VirtualBlock().GetType());
            return result;
        }

        /// <summary>
        /// Starts ten seconds in the past, so the first Beep call always plays.
        /// </summary>
        static DateTime threshold_time = System.DateTime.Now.AddSeconds(-10);

        private static List<Type> GetTypes(string AddInDirectory)
        {
            List<Type> types = new List<Type>();
            List<String> files = new List<string>();

            // The "?" and "*" wildcards are applied in every subfolder.
            foreach (String file in Directory.GetFiles(AddInDirectory, "CYVENIA.Meteo.D????**.exe", SearchOption.AllDirectories))
            {
                files.Add(file);
            }

            foreach (String file in files)
            {
                Assembly module = Assembly.LoadFrom(file);

                foreach (Type type in module.GetExportedTypes())
                {
                    if (!types.Contains(type))
                        if (type.IsClass)
                        {
                            if (Attribute.GetCustomAttribute(type, typeof(Descriptor)) != null)
                            {
                                types.Add(type);
                            }
                        }
                }
            }
            return types;
        }
        /// <summary>
        /// Получить класс по его имени
        /// </summary>
        /// <param name="name">Имя класса</param>
        public static Type GetType(String name)
        {
            // Each lookup rescans and reloads the files, then returns the first type whose short
            // name matches, or null.
            List<Type> types = GetTypes();
            foreach (Type type in types)
            {
                if (type.Name == name)
                    return type;
            }
            return null;
        }

        public static void Beep()
        {
            // For example, a call 1.5 s after the last sound is skipped, while one at 2.5 s plays
            // and resets the timestamp.
            if ((System.DateTime.Now - threshold_time).TotalSeconds > 2)
            {
                SoundPlayer player = new SoundPlayer(Properties.Resources.Warning);
                player.Play();
                threshold_time = System.DateTime.Now;
            }
        }
    }
}
