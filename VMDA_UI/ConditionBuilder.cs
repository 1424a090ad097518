using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;

namespace VMDA_UI
{
    /// <summary>
    /// Определяет тип простого соответствия. В представлении используется языком XML, где под типом
    /// соответствия понимается содержание тегов, задающих тип соответствия.
    /// <example>Если в XML записано "Greater", то это соответствует типу greater</example>
    /// </summary>
    public enum CompareType
    {
        /// <summary>
        /// Больше
        /// </summary>
        [XmlEnum( "Greater" )]
        greater,
        /// <summary>
        /// Больше либо равно
        /// </summary>
        [XmlEnum( "GreaterOrEqual" )]
        greater_e,
        /// <summary>
        /// Равно
        /// </summary>
        [XmlEnum( "Equal" )]
        equal,
        /// <summary>
        /// Меньше либо равно
        /// </summary>
        [XmlEnum( "LessOrEqual" )]
        less_e,
        /// <summary>
        /// Меньше
        /// </summary>
        [XmlEnum( "Less" )]
        less,
        /// <summary>
        /// Не равно
        /// </summary>
        [XmlEnum( "NotEqual" )]
        not_equal
    }
    public enum ConditionType
    {
        /// <summary>
        /// используется язом C# в связке if (...) && (...) {}
        /// </summary>
        [XmlEnum( "And" )]
        and,
        /// <summary>
        /// используется язом C# в связке if (...) || (...) {}
        /// </summary>
        [XmlEnum( "Or" )]
        or,
        /// <summary>
        /// используется язом C# в связке if (!(...)) {}
        /// </summary>
        [XmlEnum( "Not" )]
        not
    }
    /// <summary>
    /// Представляет общий интерфейс для всех описателей условия.
    /// </summary>
    public interface IConditionBuilder
    {
        /// <summary>
        /// строит исходный код для условия
        /// </summary>
        /// <param name="classes">
        /// номера используемых классов. Порядок номеров должен соответствовать порядку элементов
        /// внутри получаемого в результате исходного кода.
        /// </param>
        /// <param name="forward">Прямой/обратный порядок прохода по коллекции</param>
        /// <param name="k">k-я точка перелома</param>
        /// <returns>возвращает исходный код, описывающий условие</returns>
        string Build( string[] classes, bool forward, double k );

        /// <summary>
        /// элементы условия. Например, если мы хотим проверить сложное условия в виде
        /// (соответствие_1 && соответствие_2 && соответствие_3), то items = { соответствия_1, соответствия_2, соответствия_3)
        /// </summary>
        ArrayList Items { get; }

        TreeNode CreateTree( ResourceManager rm );
        /// <summary>
        /// проверяет, используется ли условием хоть один из классов, входящих в коллекцию classes.
        /// В качестве элементов используются номера классов.
        /// </summary>
        /// <param name="classes">
        /// коллекция классов, которые необходимо проверить.
        /// </param>
        /// <returns>Возвращает true, если есть элемент, хотя бы одного из классов, входящих в коллекцию classes.</returns>
        bool Check( string[] classes );

        String ToString( ResourceManager rm );
    }
}
