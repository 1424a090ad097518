using System;

namespace garvito.ngp.BusinessLayer
{
    /// <summary>
    /// Конфигурация веб-сервера
    /// </summary>
    public struct WebServerCfg
    {
        /// <summary>
        /// Флаг старт/стоп веб-сервера
        /// </summary>
        public bool Started;
        /// <summary>
        /// Флаг активности устройства
        /// </summary>
        public bool Active;
        /// <summary>
        /// Порт веб-сервера
        /// </summary>
        public int Port;
        /// <summary>
        /// Префикс (MIME) возвращаемых данных
        /// </summary>
        public String Prefix;
        /// <summary>
        /// Задаёт максимально возможное кол-во потоков в пользователя
        /// </summary>
        public int StreamsLimit;
        /// <summary>
        /// Задаёт максимальное кол-во секунд задержки возвращаемых данных от текущего времени
        /// </summary>
        public int MaxDelayInSecond;
        /// <summary>
        /// Имя пользователя
        /// </summary>
        public String User;
        /// <summary>
        /// Пароль пользователя
        /// </summary>
        public String Password;
        /// <summary>
        /// Противовыбор видеозоны для группы пользователей
        /// </summary>
        public Guid Group;
    }
}
