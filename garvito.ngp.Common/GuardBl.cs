using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
    public static class GuardBl
    {
        public const string PARAMETER_IS_NULL = "Parameter cannot be null";
        public const string VALUE_IS_NOT_SUPPORTED = "Value {0} is not supported. {1}";
        public const string VALUE_IS_OUT_OF_RANGE = "Argument should be in [{0},{1}]";
        public const string ENUMERABLE_IS_EMPTY = "IEnumerable should not be empty";
        public const string STRING_IS_EMPTY = "String should not be empty";
        public const string TYPE_SHOULD_BE_ENUM = "A type {0} should be an enum";
        public static bool ShowAssertWindow { get; set; }


        private static readonly Dictionary<string, DateTime> _errorBlackList = new Dictionary<string, DateTime>();
        private static readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        /// <summary>
        /// Регистрирует эксепшн в лог
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="context">Используется в логе</param>
        public static void RegisterException(Exception ex, string context)
        {
            Log.Error(ex, context);

            if (ShowAssertWindow)
            {
                TimeSpan timeoutForMessages = TimeSpan.FromMilliseconds(GlobalConsts.BL_DEFAULT_TIMEOUT_IN_MILLISECONDS_FOR_ERROR_MESSAGES_BLACK_LIST);
                string message = String.Format(
                    "{0}, exception message - {1}\n[Guard] All such messages will be ignored during the next {2} ms.", context, ex.Message, timeoutForMessages.TotalMilliseconds);
                checkIfMessageIsBlackListed(message, timeoutForMessages);
            }
        }

        /// <summary>
        /// Проверка параметра на не равенство null
        /// </summary>
        /// <typeparam name="T">Тип для проверки</typeparam>
        /// <param name="argumentValue">Параметр для проверки</param>
        /// <param name="argumentName">Имя параметра для сообщения об ошибке</param>
        /// <returns>Значение параметра - при удачном прохождении проверки</returns>
        public static T ArgumentNotNull<T>(this T argumentValue, string argumentName) where T : class
        {
            if (argumentValue == null)
            {
                processException(new ArgumentNullException(argumentName, PARAMETER_IS_NULL));
            }
            return argumentValue;
        }

        /// <summary>
        /// Checks for arg validity
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argumentValue"></param>
        /// <param name="argumentName"></param>
        public static T ArgumentNotNullOrEmpty<T>(this T argumentValue, string argumentName) where T : class, System.Collections.IEnumerable
        {
            ArgumentNotNull(argumentValue, argumentName);
            var enumerator = argumentValue.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                processException(new ArgumentException(ENUMERABLE_IS_EMPTY, argumentName));
            }
            return argumentValue;
        }

        /// <summary>
        /// Checks for arg validity, value should be in range [minValue; maxValue]
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argumentValue"></param>
        /// <param name="argumentName"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public static T ArgumentInRangeInclusive<T>(T argumentValue, string argumentName, T minValue, T maxValue) where T : IComparable
        {
            if (argumentValue.CompareTo(minValue) < 0 || argumentValue.CompareTo(maxValue) > 0)
            {
                processException(new ArgumentOutOfRangeException(argumentName, (object) argumentValue, String.Format(VALUE_IS_OUT_OF_RANGE, (object)minValue, (object)maxValue)));
            }
            return argumentValue;
        }

        /// <summary>
        /// Checks for arg validity, value should be in range (minValue; maxValue)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argumentValue"></param>
        /// <param name="argumentName"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public static T ArgumentInRangeExclusive<T>(T argumentValue, string argumentName, T minValue, T maxValue) where T : IComparable
        {
            if (argumentValue.CompareTo(minValue) <= 0 || argumentValue.CompareTo(maxValue) >= 0)
            {
                processException(new ArgumentOutOfRangeException(argumentName, (object)argumentValue, string.Format(VALUE_IS_OUT_OF_RANGE, (object)minValue, (object)maxValue)));
            }
            return argumentValue;
        }

        /// <summary>
        /// Проверяет, что значение параметра входит в перечисление T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argumentValue">Проверяемое значение</param>
        /// <param name="argumentName">Имя параметра для сообщения об ошибке</param>
        public static T ArgumentDefinedInEnum<T>(T argumentValue, string argumentName) where T : struct
        {
            Type argumentType = typeof(T);
            if (!argumentType.IsEnum)
            {
                throw new ArgumentException(string.Format(TYPE_SHOULD_BE_ENUM, (object)argumentType.FullName));
            }
            if (!Enum.IsDefined(argumentType, (object)argumentValue))
                ThrowValueNotSupported(argumentValue, argumentName);
            return argumentValue;
        }

        public static void ThrowValueNotSupported<T>(T argumentValue, string argumentName)
        {
            ThrowValueNotSupported(argumentValue, argumentName, string.Empty);
        }

        public static void ThrowValueNotSupported<T>(T argumentValue, string argumentName, string context)
        {
            processException(new ArgumentException(string.Format(VALUE_IS_NOT_SUPPORTED, (object) argumentValue, (object)context), argumentName));
        }

        /// <summary>
        /// Call this method when some value is not supported (e.g. inside switch-case statements).
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argumentValue"></param>
        /// <param name="argumentName"></param>
        public static void LogAndFailValueNotSupported<T>(T argumentValue, string argumentName)
        {
            LogAndFail(string.Format("Value '{0}' is not supported. Parameter name - '{1}'.", argumentValue, argumentName));
        }

        public static void ThrowException(Exception exception)
        {
            processException(exception);
        }

        public static void ThrowException(Exception exception, string context)
        {
            processException(exception, context);
        }

        public static void ThrowException<T>(string message) where T : Exception
        {
            processException((Exception) Activator.CreateInstance(typeof (T), (object) message));
        }

        #region Debug-only methods

        /// <summary>
        /// Тоже что BL.Assert, но эта функция будет вызвана вне зависимости от конфигурации и написана в лог
        /// </summary>
        /// <param name="condition">Условие для проверки</param>
        /// <param name="messageWithInsertables">Сообщение для лога</param>
        /// <param name="args">Сообщение для лога</param>
        [DebuggerStepThrough]
        public static void LogAndAssert(bool condition, string messageWithInsertables, params object[] args)
        {
            if (condition) return;
            LogAndFail(messageWithInsertables, args);
        }

        /// <summary>
        /// Тоже что BL.Assert, но эта функция будет вызвана вне зависимости от конфигурации и написана в лог
        /// </summary>
        /// <param name="condition">Условие для проверки</param> 
        /// <param name="messageWithInsertables">Сообщение для лога</param>
        /// <param name="args">Сообщение для лога</param>
        [DebuggerStepThrough]
        public static void LogAndAssertWithTimeout(bool condition, string messageWithInsertables, params object[] args)
        {
            if (condition)
                return;
            LogAndFailWithTimeout(messageWithInsertables, args);
        }

        /// <summary>
        /// Тоже что BL.Fail, но эта функция будет вызвана вне зависимости от конфигурации и написана в лог
        /// </summary>
        /// <param name="messageWithInsertables">Сообщение для лога</param>
        /// <param name="args">Сообщение для лога</param>
        [DebuggerStepThrough]
        public static void LogAndFail(string messageWithInsertables, params object[] args)
        {
            ArgumentNotNullOrEmpty(messageWithInsertables, "The error message parameter should describe the problem.");

            Log.Error(messageWithInsertables, args);
        }

        [DebuggerStepThrough]
        public static void LogAndFailWithTimeout(TimeSpan timeoutForFutureMessages, string messageWithInsertables, params object[] args)
        {
            ArgumentNotNullOrEmpty(messageWithInsertables, "The error message parameter should describe the problem.");
            string message = String.Format(messageWithInsertables, args) +
                             String.Format("\n[Guard] All such messages will be ignored during the next {0} ms.", timeoutForFutureMessages.TotalMilliseconds);
            if (!checkIfMessageIsBlackListed(message, timeoutForFutureMessages))
            {
                LogAndFail(message);
            }
        }

        [DebuggerStepThrough]
        public static void LogAndFailWithTimeout(string messageWithInsertables, params object[] args)
        {
            LogAndFailWithTimeout(TimeSpan.FromMilliseconds(GlobalConsts.BL_DEFAULT_TIMEOUT_IN_MILLISECONDS_FOR_ERROR_MESSAGES_BLACK_LIST), messageWithInsertables, args);
        }

        /// <summary>
        /// Выводит сообщениеи при не выполнении условия (только при DEBUG).
        /// </summary>
        /// <param name="condition">Условие для проверки.</param>
        /// <param name="messageWithInsertables">Сообщение, которое мы хотим вывести.</param>
        /// <param name="args">Поля для массива сообщений.</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void Assert(bool condition, string messageWithInsertables, params object[] args)
        {
            if (condition) return;
            LogAndFail(messageWithInsertables, args);
        }

        /// <summary>
        /// Выводит сообщение в лог (только при DEBUG).
        /// </summary>
        /// <param name="messageWithInsertables">Сообщение для лога</param>
        /// <param name="args">Сообщение для лога</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void Fail(string messageWithInsertables, params object[] args)
        {
            LogAndFail(messageWithInsertables, args);
        }

        /// <summary>
        /// Other than Guard.Assert in that this one doesn't disappear in Release mode.
        /// </summary>
        [DebuggerStepThrough] 
        public static void Verify(bool condition, string messageWithInsertables, params object[] args)
        {
            ArgumentNotNullOrEmpty(messageWithInsertables, "The error message parameter should describe the problem if the condition is not met.");
            
            if (condition) return;

            string message = string.Format(messageWithInsertables, args);
            processException(new InvalidOperationException(message));
        }

        #endregion

        #region Public debug-only static methods


        /// <summary>
        /// A special helper method for debugging performance issues.
        /// Do not leave it in the production code!
        /// </summary>
        [Conditional("DEBUG")]
        public static void DumpMajorPoint(string messageWithInsertables, params object[] args)
        {
            double timeFromLastCall = _stopwatch.Elapsed.TotalMilliseconds / 1000;
            Console.WriteLine("{0} (+{1}) {2}", DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture),
                              timeFromLastCall.ToString("00.000000000", CultureInfo.InvariantCulture),
                              String.Format(messageWithInsertables, args));
            _stopwatch.Reset();
            _stopwatch.Start();
        }

        [Conditional("DEBUG")]
        public static void DumpMinorPoint(string messageWithInsertables, params object[] args)
        {
            // Have to put a placeholder so that the value can be aligned with DumpMajorPoint
            Console.WriteLine("{0} () {1}", DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture),
                String.Format(messageWithInsertables, args));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Обрабатывает эксепшн для дебага и записи в лог
        /// </summary>
        /// <param name="excpToBeThrown">Эксепшн для обработки</param>
        private static void processException(Exception excpToBeThrown)
        {
            processException(excpToBeThrown, string.Empty);
        }

        /// <summary>
        /// Обрабатывает эксепшн для дебага и записи в лог
        /// </summary>
        /// <param name="excpToBeThrown">Эксепшн для обработки</param>
        /// <param name="context">Используется в логе</param>
        private static void processException(Exception excpToBeThrown, string context)
        {
            Log.Error(excpToBeThrown, "[Guard]: Exception will be thrown. Context - {0}", context);
            throw excpToBeThrown;
        }

        /// <summary>
        /// Функция проверяет в черном ли списке лежит данное сообщение
        /// </summary>
        /// <param name="message">Сообщение для проверки на нахождение в черном списке</param>
        /// <param name="timeoutForFutureMessages">Таймаут на следующие сообщения</param>
        /// <returns>true - если сообщение в черном списке и False - если нет</returns>
        private static bool checkIfMessageIsBlackListed(string message, TimeSpan timeoutForFutureMessages)
        {
            lock (_errorBlackList)
            {
                bool result = false;
                DateTime expiration;
                if (_errorBlackList.TryGetValue(message, out expiration))
                {
                    result = DateTime.Now < expiration;
                }

                if (!result)
                    _errorBlackList[message] = DateTime.Now + timeoutForFutureMessages;
                return result;
            }
        }

        #endregion

    }
}
