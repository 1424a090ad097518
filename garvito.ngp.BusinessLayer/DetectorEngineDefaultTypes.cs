using System;

namespace garvito.ngp.BusinessLayer
{
    /// <summary>
    /// Типы детекторов по умолчанию
    /// </summary>
    public struct DetectorEngineDefaultTypes
    {
        /// <summary>
        /// Аудио
        /// </summary>
        public const String AUDIO = "AudioDetectorEngine";
        /// <summary>
        /// Ядро
        /// </summary>
        public const String CORE = "CoreDetectorEngine";
        /// <summary>
        /// Хоткеи
        /// </summary>
        public const String SITUATION = "Iit2Engine";
        /// <summary>
        /// Лица
        /// </summary>
        public const String FACE = "IitFaceCaptureEngine";
    }
}
