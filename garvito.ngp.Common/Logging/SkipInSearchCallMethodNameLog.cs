using System;

namespace garvito.ngp.Common.Logging
{
    /// <summary>
    /// атрибут применяется для описания пропуска анонимного метода в цепочке поиска имени метода при определении имени метода в стеке вызовов
    /// При конструировании рекомендуем использовать имена для анонимных методов по стандарту .Net
    /// </summary>
    public class SkipInSearchCallMethodNameLog : Attribute
    {
    }
}
