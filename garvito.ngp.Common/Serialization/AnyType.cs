using System;
using System.Collections.Generic;
using omg.org.CORBA;
using TypeCode = omg.org.CORBA.TypeCode;

namespace garvito.ngp.Common.Serialization
{
    /// <summary>
    /// Общий предок для абстрактного представления данных, полученыых из любой из реализаций com.
    /// Не все преобразования представлены в этом классе, но их достаточно, чтобы покрыть множество
    /// поступающих извне структур.
    /// </summary>
    public abstract class AnyType
    {
        /// <summary>
        /// CORBA конвертит структуры, находящие в последовательностях
        /// как TCKind.tk_sequence, а не tk_struct (как локальные).
        /// Для того, чтобы типизировать структуры, полученные от сервера,
        /// требуют подменять один тип на другой
        /// </summary>
        internal abstract TypeCode GetTypeCode(Dictionary<string, TypeCode> ready);
    }
}
