/*
 * Localizes Windows Forms controls and generated resource classes from satellite assemblies stored
 * as folder\culture\name.resources.dll. LocalizeForm walks a form's class hierarchy. For each
 * level, getResource opens the satellite for Program.CurrentLanguage and looks for a resource
 * named after that level's full type name plus the lowercase culture. applyFields and
 * applyProperties then copy matching entries onto fields and properties through reflection.
 * LocalizeResource and getStrResource reuse the same lookup for a resources class, and failures
 * are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace Setup.LocalizationForm
{
    public class LocalizableForm
    {
        private string PathToResourceFolder;
        private string ResourceName;
        /// <summary>
        /// Загружает ресурсы на указанной в папке в указанный assembly
        /// </summary>
        /// <param name="cultureName">Культура с которой идет загрузка </param>
        public Assembly LoadAssembly(string cultureName)
        {
            // Example: folder C:\Setup\Lang, culture "de" and ResourceName "Setup" give
            // C:\Setup\Lang\de\Setup.resources.dll; LoadFile throws if that file does not exist,
            // and the callers catch it.
            return System.Reflection.Assembly.LoadFile(Path.Combine(Path.Combine(PathToResourceFolder, cultureName), ResourceName + ".resources.dll"));
        }

        /// <summary>
        /// Формирует строку для передачи в ресурс
        /// </summary>
        public string FormatResourceString(string appname, string locate, CultureInfo cultire)
        {
            return String.Format("{0}.{1}.{2}", appname, locate, cultire.Name);
        }

        /// <summary>
        /// Maps each registered control to a target culture; Dictionary.Add throws for a control
        /// already present, while Remove of an absent control does nothing.
        /// </summary>
        private Dictionary<System.Windows.Forms.ContainerControl, CultureInfo> formArray = new Dictionary<System.Windows.Forms.ContainerControl, CultureInfo>();
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="resourceName">Имя файла в котором содержатся ресурсы</param>
        public LocalizableForm(string resourceName, string pathToResourceFolder)
        {
            this.PathToResourceFolder = pathToResourceFolder;
            this.ResourceName = resourceName;
        }

        public LocalizableForm(string pathToResourceFolder)
        {
            this.PathToResourceFolder = pathToResourceFolder;
            string modulename = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;
            // Cuts the running executable's file name at ".exe", e.g. "Setup.exe" gives "Setup";
            // the match is case-sensitive.
            ResourceName = modulename.Substring(0, modulename.IndexOf(".exe"));
        }
        /// <summary>
        /// Добавляет форму которую нужно перевести
        /// </summary>
        /// <param name="form"> Форма</param>
        /// <param name="cultureInfo">Культура на которую нужно перевести форму</param>
        public void Add(System.Windows.Forms.ContainerControl form, CultureInfo cultureInfo)
        {
            this.formArray.Add(form, cultureInfo);
        }

        /// <summary>
        /// Удаляет форму из словаря
        /// </summary>
        /// <param name="form">Форма</param>
        public void Remove(System.Windows.Forms.ContainerControl form)
        {
            this.formArray.Remove(form);
        }

        /// <summary>
        /// Локализует форму
        /// </summary>
        /// <param name="form"> форма</param>
        public void LocalizeForm(System.Windows.Forms.ContainerControl form)
        {
            try
            {
                // Climbs from the runtime type through every base type up to Object, so controls
                // declared in a base form are localized from that base type's own resource. Levels
                // without a matching resource get a null manager, which apply skips. An exception
                // at any level, such as a missing satellite file, ends the walk.
                for (Type type = form.GetType(); type != null; type = type.BaseType)
                {
                    apply(form, getResource(type), type);
                }
            }
            catch (Exception e)
            {
                Error(e);
            }
        }

        public void LocalizeResource(Type resType)
        {
            try
            {
                // Swaps the private static resourceMan field of the given resources class for the
                // culture-specific manager, so later lookups through that class read the
                // satellite; if the field is absent, GetField returns null and the resulting
                // exception is logged.
                resType.GetField("resourceMan", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, getResource(resType));
            }
            catch (Exception e)
            {
                Error(e);
            }
            
        }

        #region Classes
        public void Error(Exception e)
        {
            Program.Logger.Error("Exception: " + e.Message + System.Environment.NewLine + Program.Logger.GetErrorStack());
        }

        private ResourceManager getResource(Type type)
        {
            var assembly = this.LoadAssembly(Program.CurrentLanguage);
            // Example: type Setup.MainForm with language "DE" looks for
            // "Setup.MainForm.de.resources" and returns null when the satellite lacks it.
            var resourceName = type.FullName + "." + Program.CurrentLanguage.ToLower();
            return assembly.GetManifestResourceInfo(resourceName + ".resources") == null ?
            null:
            new System.Resources.ResourceManager(resourceName, assembly);
        }

        public string getStrResource(string StrName)
        {
            string result = "";
            try
            {
                // When the satellite has no such resource, the manager is null, so this call
                // throws and ends in the warning below.
                result = getResource(typeof(Setup.Properties.Resources)).GetString(StrName);
            }
            catch (Exception ex)
            {
                Program.Logger.Warn(String.Format("Unable to get string resource {0}. Culture: {1}. Exception: {2}.", StrName, Program.CurrentLanguage, ex.Message));
            }
            // Empty translations, as well as missing ones, fall back to the default resources
            // built into the assembly.
            if (string.IsNullOrEmpty(result))
            {
                result = Setup.Properties.Resources.ResourceManager.GetString(StrName);
            }
            return result;
        }

        private void apply(System.Windows.Forms.ContainerControl o, ResourceManager resource, Type type)
        {
            applyFields(o, resource, type);
            applyProperties(o, null, resource, type);
            return;
        }

        private void applyFields(object o, System.Resources.ResourceManager resource, Type type)
        {
            if (o != null && resource != null && type != null)
            {
                // DeclaredOnly restricts each hierarchy level to its own fields, so every field is
                // matched against one resource only. Each field value is localized under its name
                // as key prefix, e.g. okButton.Text for okButton.
                foreach (FieldInfo prop in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public))
                {
                    applyProperties(prop.GetValue(o), prop.Name + ".", resource, null);
                }
            }
        }

        private void applyProperties(object o, string strBase, System.Resources.ResourceManager resource, Type type)
        {
            if (o != null && resource != null)
            {
                if (type == null)
                {
                    type = o.GetType();
                }
                // Keys for the form itself start with "$this.", e.g. "$this.Text".
                string name = String.IsNullOrEmpty(strBase) ? "$this." : strBase;
                foreach (PropertyInfo prop in type.GetProperties())
                {
                    object value = resource.GetObject(name + prop.Name);

                    if (value != null)
                    {
                        // A property whose type has Clear and an Add that accepts the value's type
                        // is treated as a collection. It is cleared, then filled from the base key
                        // and from keys suffixed 1, 2, 3 and so on until one is missing, e.g.
                        // comboBox1.Items, comboBox1.Items1.
                        System.Reflection.MethodInfo objClear = prop.PropertyType.GetMethod("Clear");
                        System.Reflection.MethodInfo objAdd = prop.PropertyType.GetMethod("Add", new Type[] { value.GetType() });
                        if (objClear != null && objAdd != null)
                        {
                            object obj = prop.GetValue(o, null);
                            if (obj != null)
                            {
                                objClear.Invoke(obj, null);
                                for (int i = 1; value != null; i++)
                                {
                                    objAdd.Invoke(obj, new object[] { value });
                                    value = resource.GetObject(name + prop.Name + i.ToString());
                                }
                            }
                        }
                        else
                        {
                            prop.SetValue(o, value, null);
                            // Recurses into the assigned value with the property name appended. At
                            // form level strBase is null, so nested keys start with the bare
                            // property name and have no "$this." prefix.
                            applyProperties(value, strBase + prop.Name + ".", resource, null);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
