namespace MMSS_CONF_GUI.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MMSS_CONF_GUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon blank {
            get {
                object obj = ResourceManager.GetObject("blank", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компонент инструментального окружения.
        ///
        ///Предоставляет графический интерфейс пользователя для работы с файловым репозиторием MMS и виртуальными устройствами../// </summary>
        internal static string componentName {
            get {
                return ResourceManager.GetString("componentName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка форматирования устройства
        ///:.
        /// </summary>
        internal static string dateTimeFormatError {
            get {
                return ResourceManager.GetString("dateTimeFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Форматировать устройство [{0}]
        ///Файловая система: [{1}]&quot;.
        /// </summary>
        internal static string errorFormatQuestion {
            get {
                return ResourceManager.GetString("errorFormatQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка: {0}.
        /// </summary>
        internal static string errorToolTip {
            get {
                return ResourceManager.GetString("errorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка файловой системы.
        /// </summary>
        internal static string fileErrorToolTip {
            get {
                return ResourceManager.GetString("fileErrorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для форматирования устройства необходимо сначала закрыть
        /// все ассоциированные с ним потоки данных. Закрыть
        ///потоки данных с устройства [{0}]?.
        /// </summary>
        internal static string formatCloseQuestion {
            get {
                return ResourceManager.GetString("formatCloseQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Форматирование устройства.
        /// </summary>
        internal static string formatPrompt {
            get {
                return ResourceManager.GetString("formatPrompt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Форматирование....
        /// </summary>
        internal static string formattingToolTip {
            get {
                return ResourceManager.GetString("formattingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для закрытия устройства необходимо сначала закрыть
        ///все ассоциированные с ним потоки данных. Закрыть
        ///потоки данных с устройства [{0}]?.
        /// </summary>
        internal static string mountedCloseQuestion {
            get {
                return ResourceManager.GetString("mountedCloseQuestion", resourceCulture);
            }
        }
        
        internal static string mountedToolTip {
            get {
                return ResourceManager.GetString("mountedToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Форматировать устройство&quot; [{0}]?
        ///Тип:  [{1}].
        /// </summary>
        internal static string mountFormatQuestion {
            get {
                return ResourceManager.GetString("mountFormatQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открытие....
        /// </summary>
        internal static string openingToolTip {
            get {
                return ResourceManager.GetString("openingToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройства MMS.
        /// </summary>
        internal static string orphansRootName {
            get {
                return ResourceManager.GetString("orphansRootName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отсоединить устройство из MMS Access Point&quot; [{0}]?
        ///
        ///Файловая система: [{1}]
        ///Бесхозных файлов: [{2}]
        ///Бесхозных каталогов: [{3}]
        ///
        ///В результате отсоединения устройства получившиеся бесхозные файлы будут отсоединены
        ///вместе с устройством. После присоединения устройство также будет присоединено, однако 
        ///исходное дерево файлов и каталогов будет потеряно..
        /// </summary>
        internal static string removeContextQuestion {
            get {
                return ResourceManager.GetString("removeContextQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отсоединить устройство из MMS Access Point&quot; [{0}]?
        ///
        ///Дерево файлов и каталогов будет потеряно..
        /// </summary>
        internal static string removeSourceQuestion {
            get {
                return ResourceManager.GetString("removeSourceQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon selected {
            get {
                object obj = ResourceManager.GetObject("selected", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для присоединения устройства необходимо
        ///указать его тип..
        /// </summary>
        internal static string unmountedCloseQuestion {
            get {
                return ResourceManager.GetString("unmountedCloseQuestion", resourceCulture);
            }
        }
        
        internal static string unmountedToolTip {
            get {
                return ResourceManager.GetString("unmountedToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Присоединить устройство&quot; [{0}]?
        ///Тип:  [{1}].
        /// </summary>
        internal static string unmountFormatQuestion {
            get {
                return ResourceManager.GetString("unmountFormatQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Присоединить устройство&quot; [{0}]?.
        /// </summary>
        internal static string unmountQuestion {
            get {
                return ResourceManager.GetString("unmountQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon volumeError {
            get {
                object obj = ResourceManager.GetObject("volumeError", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon volumeFileError {
            get {
                object obj = ResourceManager.GetObject("volumeFileError", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon volumeFormatting {
            get {
                object obj = ResourceManager.GetObject("volumeFormatting", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon volumeMounted {
            get {
                object obj = ResourceManager.GetObject("volumeMounted", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon volumeOffline {
            get {
                object obj = ResourceManager.GetObject("volumeOffline", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon volumeOpened {
            get {
                object obj = ResourceManager.GetObject("volumeOpened", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon volumeOpening {
            get {
                object obj = ResourceManager.GetObject("volumeOpening", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
