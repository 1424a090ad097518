using System;

namespace garvito.ngp.Common.Logging
{
    /// <summary>
    /// атрибут применяется для описания логического имени метода в случае использования анонимных делегатов 
    /// где последующий поиск имени метода остановится на определении имени первого попавшегося анонимного метода при наличии сценария вложенности анонимных делегатов 
    /// При конструировании рекомендуем использовать имена для анонимных методов по стандарту .Net
    /// </summary>
    public class ReplaceInSearchCallMethodNameLog : Attribute
    {
        public string ClassName { get; private set; }
        public string MethodName { get; private set; }
        public ReplaceInSearchCallMethodNameLog(string className, string methodName)
        {
            ClassName = className;
            MethodName = methodName;
        }
    }
}
