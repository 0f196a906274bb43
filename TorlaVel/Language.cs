/*
 * Reads the Language key under Startup Options from cfg.ini beside the executing assembly, picks
 * the matching string-resource XAML file from Resources/Languages, and merges it into the
 * application's resources. SetLanguageDictionary must run before getString, because getString
 * reads only the first merged dictionary. GetLanguage reads the same INI entry again on each call.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows;
using ZKLicense;

namespace TorlaVel {
    public static class Language {

        /// <summary>
        /// Establece en el diccionario de recursos, el idioma para los textos.
        /// </summary>
        public static void SetLanguageDictionary() {
            ResourceDictionary dict = new ResourceDictionary();
            
            string appDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            String pathRes = System.IO.Path.Combine(appDirectory, "Resources");
            String pathLang = System.IO.Path.Combine(pathRes, "Languages");

            INIHelper config = new INIHelper(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/cfg.ini");
            // Any code other than en, spa or ch, including a missing value, falls back to the
            // English file, the same as en.
            switch (config.ReadValue("Startup Options", "Language")) {
                case "en":
                    dict.Source = new Uri(System.IO.Path.Combine(pathLang, "StringResources.xaml"), UriKind.Absolute);
                    break;
                case "spa":
                    dict.Source = new Uri(System.IO.Path.Combine(pathLang, "StringResources-ES.xaml"), UriKind.Absolute);
                    break;
                case "ch":
                    dict.Source = new Uri(System.IO.Path.Combine(pathLang, "StringResources-CH.xaml"), UriKind.Absolute);
                    break;
                default:
                    dict.Source = new Uri(System.IO.Path.Combine(pathLang, "StringResources.xaml"), UriKind.Absolute);
                    break;
            }

            // This adds rather than replaces, so a second call appends another dictionary while
            // getString still reads index 0.
            Application.Current.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Busca en el diccionario de recursos, el valor con en el parámetro de entrada indicado.
        /// </summary>
        /// <param name="keyResource">Key del recurso a buscar en el diccionario</param>
        public static string getString(string keyResource) {
            // A key that is absent from this dictionary gives null, and a resource that is not a
            // string throws InvalidCastException.
            return (string)Application.Current.Resources.MergedDictionaries[0][keyResource];
        }

        public static string GetLanguage() {
            INIHelper config = new INIHelper(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/cfg.ini");
            return config.ReadValue("Startup Options", "Language");
        }
    }
}
