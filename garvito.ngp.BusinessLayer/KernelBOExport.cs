using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Archive;

namespace garvito.ngp.BusinessLayer
{
	public enum EExportControllerState	// Состояние процесса экспорта
	{
		None,		// Процесс не создан
		Started,	// В процессе
		Stopped,	// Остановлен
		Corrupted,	// Произошла ошибка при обработке данных
		NoSpace,	// Для обработки данных нет место на диске
		Exists,		// Файл с таким именем уже есть
		NoData,		// нет данных
		// The export session's states as 044 names them
		NOT_STARTED = None, STARTED = Started, CANCELED = Stopped, FAILED = Corrupted,
		COMPLETED, RUNNING, FINISHED
	}

	public struct ExportContext
	{
		public IVideoComponent Camera;
		public IList<IVmdaSource> Tracks;
		public IList<IArchiveDataSource> Archives;
		public IDictionary<string, object> Tunes;
	}

	public static class ExportSettings
	{
		// Варианты отображения фишай-картинки
		public const string FISHEYE_STANDART = "Standart";
		public const string FISHEYE_AUTO_CALIBRATED = "AutoCalibrated";

		// Настройки экспортируемых файлов. 
		public const string FILE_NAME = "FILE_NAME";			// Имя экспортируемого файла
		public const string FILE_FORMAT = "FILE_FORMAT";			// Формат экспорируемого файла 
		public const string USER_NAME = "USER_NAME";			// Имя пользователя для авторизации
		public const string USER_PASSWORD = "USER_PASSWORD";		// Пароль пользователя для авторизации
		public const string MAX_FILE_SIZE = "MAX_FILE_SIZE";		// Максимальный размер файла при разбиении экспортируемого файла на части
		public const string START_TIME = "START_TIME";			// Начало промежутка экспорта
		public const string END_TIME = "END_TIME";				// Конец промежутка экспорта
		public const string VIDEO_CODEC = "VIDEO_CODEC";			// Видео кодек экспортируемого видео файла
		public const string VIDEO_QUALITY = "VIDEO_QUALITY";		// Качество экспортируемого видео
		public const string FRAME_FREQUENCY = "FRAME_FREQUENCY";	// Кадровая частота экспортируемого видео
		public const string CROP_AREA = "CROP_AREA";			// Прямоугольник, который указывает какую часть видео необходимо экспортировать
		public const string MASK_SPACE = "MASK_SPACE";				// Массив, определяющий части видео кадра, которые необходимо скрыть при экспорте
		public const string COMMENT = "COMMENT";					// Подпись к экспортируемой снимке
		public const string TIMESTAMP_FORMAT = "TIMESTAMP_FORMAT";		// Формат подписи к экспортируемой снимке			
		public const string BACKGROUND_IMAGE = "BACKGROUND_IMAGE";		// Изображение фона экспортируемой снимке
		public const string SNAPSHOT_PLACE = "SNAPSHOT_PLACE";
		public const string COMMENT_PLACE = "COMMENT_PLACE";
		public const string TIMESTAMP_PLACE = "TIMESTAMP_PLACE";
		public const string TEXT_PLACE = "TEXT_PLACE";
		public const string FONT = "FONT";					// Шрифт надписей экспортируемой снимки
		public const string TEXT_COLOR = "TEXT_COLOR";			// Цвет шрифта надписей экспортируемой снимки
		public const string PDF_LAYOUT = "PDF_LAYOUT";		// Альбомная или книжная ориентация экспортируемого PDF файла
		public const string BURN_SUBTITLE = "BURN_SUBTITLE";		// Вшивать ли таймстамп и метаинфу в видеопоток
		public const string PASSWORD = "PASSWORD";			// Пароль экспортируемого файла
		public const string WATERMARK_IMAGE = "WATERMARK_IMAGE";		// Изображение водяного знака для экспортируемого файла
		public const string WATERMARK_PLACE = "WATERMARK_PLACE";
		public const string WATERMARK_OPACITY = "WATERMARK_OPACITY";
		public const string APPLY_MASK = "APPLY_MASK";
		public const string INVERT_MASK = "INVERT_MASK";
		public const string FISHEYE_INFO = "FISHEYE_INFO";		// Информация об отображении экспортируемой фишай-картинки, структура FisheyeInfo
		public const string STITCHING_INFO = "STITCHING_INFO";		// Информация об отображении экспортируемой картинки со склейкой, структура StitchingInfo
		public const string TIMELINE_MASK = "TIMELINE_MASK";		// Удаляемые интервалы из архива (перечисление интервалов временей)
		public const string NATIVE_BL_INFO = "NATIVE_BL_INFO";		// Адреса и токены NBL
		public const string TIMELAPSE_INFO = "TIMELAPSE_INFO";		// Свойства таймлапс режима
		public const string TIMEZONE_OFFSET = "TIMEZONE_OFFSET";		// Смещение часового пояса
		public const string MASK_DETECTOR = "MASK_DETECTOR";		// Детектор приватности
		public const string TRACK_COLOR = "TRACK_COLOR";		// Цвет VMDA треков экспорта

		/// <summary>
		/// Кадровая частота экспортируемого видео
		/// </summary>
		public enum EFrameFrequency
		{
			FF_ORIGINAL,								// Оригинальная кадровая частота
			FF_HALF,									// Половина кадровой частоты
			FF_QUARTER,									// Четверть кадровой частоты
			FF_OCTANT									// Восьмая часть кадровой частоты
		}

		/// <summary>
		/// Формат выходного файла.
		/// </summary>
		public enum EOutputFormat
		{
			OF_JPG,										// Формат картинки JPG
			OF_PDF,										// Формат документа PDF
			OF_MKV,										// Формат видеофайла MKV
			OF_AVI,										// Формат видеофайла AVI
			OF_EXE,										// Формат исполняемого файла EXE
			OF_MP4,										// Формат видеофайла MP4
		}

		public enum EPdfLayout
		{
			PL_PORTRAIT,								// книжная ориентация страниц PDF файла
			PL_LANDSCAPE								// альбомная ориентация страниц PDF файла
		}

		public struct SNativeBLInfo		// Структура свойств для экспорта в формате NBL
		{
			public string Endpoints;	// Адрес Native Backline
			public string AuthToken;	// Токен для доступа к NBL
		}

		public struct STimelapseInfo	// Свойства таймлапс режима
		{
			public float Fps;			// FrameRate таймлапса
			public float Speed;			// Во сколько раз таймлапс быстрее реального времени
		}
	};
}
