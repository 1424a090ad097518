using System;
using System.Reflection;
using System.Collections.Generic;

namespace garvito.ngp.Common
{
	/// <summary>
	/// Атрибут для объявления параметров имени объекта
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
	internal class SpecificationAttribute : System.Attribute
	{
		string m_escapeSequence = string.Empty;
		string m_description = string.Empty;

		public SpecificationAttribute(string escapeSequence)
		{
			m_escapeSequence = escapeSequence;
		}

		public SpecificationAttribute(string escapeSequence, string description)
		{
			m_escapeSequence = escapeSequence;
			m_description = description;
		}

		/// <summary>
		/// Возвращает обозначение параметра в строке формата
		/// </summary>
		public string EscapeSequence
		{
			get { return m_escapeSequence; }
			set { m_escapeSequence = value; }
		}

		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}
	}

	/// <summary>
	/// Класс для разбора имен объектов инфраструктуры
	/// </summary> 
	public class FriendlyNameFormatter
	{
		/// <summary>
		/// Параметр не задан в имени объекта
		/// </summary>
		const string NOT_SPECIFIED = "[not specified]";

		/// <summary>
		/// Параметр недоступен
		/// </summary>
		public const string CAN_NOT_USE = "[can't use]"; 			// in some cases can't dermine a specific parameter value

		/// <summary>
		/// Символ %
		/// </summary>
		[SpecificationAttribute("%%", "Percent sign")]
		public const string PercentSign = "%";

		/// <summary>
		/// Имя хоста в котором развернут объект
		/// </summary>
		[SpecificationAttribute("%h", "Host name")]
		public string HostName = NOT_SPECIFIED;

		/// <summary>
		/// Имя домена сетевых объектов
		/// </summary>
		[SpecificationAttribute("%d", "Domain name")]
		public string DomainName = NOT_SPECIFIED;

		/// <summary>
		/// Родительский объект
		/// </summary>
		[SpecificationAttribute("%p", "Parent of this object")]
		public string ObjectParent = NOT_SPECIFIED;

		/// <summary>
		/// Тип объекта 
		/// </summary>
		[SpecificationAttribute("%t", "Object type")]
		public string ObjectType = NOT_SPECIFIED;

		/// <summary>
		/// Идентификатор объекта на сервере инфраструктуры
		/// </summary>
		[SpecificationAttribute("%i", "Object ID")]
		public string ObjectId = NOT_SPECIFIED;

		/// <summary>
		/// Уникальный строковый идентификатор
		/// </summary>
		[SpecificationAttribute("%s", "Service offer access point ID")]
		public string AccessPointId = NOT_SPECIFIED;

		/// <summary>
		///  Понятное чтение типа объекта 
		/// </summary>
		[SpecificationAttribute("%r", "Object type human readable name")]
		public string ObjectHumanReadableName = NOT_SPECIFIED;

		/// <summary>
		/// Краткое имя объекта объекта 
		/// </summary>
		[SpecificationAttribute("%F", "Short friendly name")]
		public string ShortFriendlyName = NOT_SPECIFIED;

		/// <summary>
		/// Создает новый объект типа FriendlyNameFormatter
		/// </summary>
		public FriendlyNameFormatter() {}

		/// <summary>
		/// Дефолтный формат имени объекта
		/// </summary>
		/// <example>
		/// isShortFormat = true, Result = %r [%i]
		/// isShortFormat = false, Result = %p/%F
		/// </example>
		/// <param name="isShortFormat">Короткая версия</param>
		/// <returns></returns>
		public string GetDefault(bool isShortFormat)
		{
			string result = string.Empty;
			if (isShortFormat)
			{
				result = string.Format("{0} [{1}]", GetFieldSpecification("ObjectHumanReadableName"), GetFieldSpecification("ObjectId"));
			}
			else
			{
				result = string.Format("{0}/{1}", GetFieldSpecification("ObjectParent"), GetFieldSpecification("ShortFriendlyName"));
			}
			return result;
		}

		/// <summary>
		/// Получить обозначение параметра определения имени объекта
		/// </summary>
		/// <param name="fieldName">Имя параметра</param>
		private static string GetFieldSpecification(string fieldName)
		{
			Type type = typeof(FriendlyNameFormatter);
			FieldInfo field = type.GetField(fieldName);
			if (null == field)
			{
				return "(Field not found)";
			}
            object[] specificationAttributes = field.GetCustomAttributes(typeof(SpecificationAttribute), true);
			SpecificationAttribute sa = (SpecificationAttribute)specificationAttributes[0];
			return sa.EscapeSequence;
		}

        /// <summary>
        /// Представление параметра имени объекта
        /// </summary>
        public struct Specification
        {
            public string Name;
            public string Value;
            public string Description;

            public Specification(string name, string value, string description)
            {
                Name = name;
                Value = value;
                Description = description;
            }
        }

		/// <summary>
		/// Получить перечень всех используемых параметров в имени объекта
		/// </summary>
		/// <returns>Список параметров для формирования имени объекта</returns>
		public  List<Specification> GetSpecifications()
		{
            List<Specification> specifications = new List<Specification>();
			System.Reflection.FieldInfo[] fields = this.GetType().GetFields();
			foreach (FieldInfo fieldInfo in fields)
			{
                object[] specificationAttributes = fieldInfo.GetCustomAttributes(typeof(SpecificationAttribute), true);
				if (specificationAttributes.Length == 0)
				{
					continue;
				}
				SpecificationAttribute sa = (SpecificationAttribute)specificationAttributes[0];
                Specification spec = new Specification(sa.EscapeSequence, fieldInfo.GetValue(this).ToString(), sa.Description);
				specifications.Add(spec);
			}
			return specifications;
		}

		/// <summary>
		/// Сформировать имя объекта
		/// </summary>
		/// <param name="value">Исходная строка для разбора</param>
		/// <returns></returns>
		public string Format(string value)
		{
			string result = value;
			if (string.Empty == result)
			{
				result = this.GetDefault(true);
			}
            List<Specification> specifications = this.GetSpecifications();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int position = 0;
            while (position < result.Length)
            {
                bool replaced = false;
                foreach (Specification tuple in specifications)
                {
                    if (tuple.Name.Length > 0 && string.CompareOrdinal(result, position, tuple.Name, 0, tuple.Name.Length) == 0)
                    {
                        builder.Append(tuple.Value);
                        position += tuple.Name.Length;
                        replaced = true;
                        break;
                    }
                }
                if (!replaced)
                {
                    builder.Append(result[position]);
                    position++;
                }
            }
            result = builder.ToString();
			return result;
		}
	}
}
