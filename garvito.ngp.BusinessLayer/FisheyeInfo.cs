using System.Drawing;

namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Определяет параметры устройства отображения фишай-потока
	/// </summary>
	public struct FisheyeInfo
	{
		/// <summary>
		/// Позиция камеры на конструкции
		/// </summary>
		public enum ECameraPlace
		{
			/// <summary>
			/// На потолке
			/// </summary>
			CEILING,

			/// <summary>
			/// На стене
			/// </summary>
			WALL,

			/// <summary>
			/// На полу
			/// </summary>
			GROUND
		}

		/// <summary>
		/// Режим отображения фишай-потока
		/// </summary>
		public enum EFisheyeDisplay
		{
			PTZ,
			PERIMETER
		}

		/// <summary>
		/// Положение и размер фишай-окна
		/// </summary>
		public RectangleF FisheyePlace;

		/// <summary>
		/// Размер поля зрения. Только для фишай версий прошивки до 8.6.2.
		/// </summary>
		public float FOV;

		/// <summary>
		/// Угол обзораю Только для фишай версий прошивки 8.6.2 и выше.
		/// </summary>
		public float ViewAngle;

		/// <summary>
		/// Позиция PTZ по горизонтали.
		/// </summary>
		public float Pan;

		/// <summary>
		/// Позиция PTZ по вертикали.
		/// </summary>
		public float Tilt;

		/// <summary>
		/// Не используется
		/// </summary>
		public int Width;

		/// <summary>
		/// Не используется
		/// </summary>
		public int Height;

		/// <summary>
		/// Позиция камеры на конструкции
		/// </summary>
		public ECameraPlace CameraPlace;

		/// <summary>
		/// Оптика камеры
		/// </summary>
		public string CameraLens;

		/// <summary>
		/// Режим отображения фишай-потока. До версии прошивки 8.6.2 не используется.
		/// </summary>
		public EFisheyeDisplay DisplayMode;
	}
}
