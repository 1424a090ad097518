namespace garvito.ngp.BusinessLayer.Impl
{
    using garvito.ngp.Common.Logging;
    using garvito.ru.MMSS.Export;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    internal static partial class ExportSettingsHelper
    {
        /// <summary>
        /// Настройки одной камеры экспорта (контекста): кадрирование и маски кадра
        /// </summary>
        public static Setting[] ExtractContextSettings(IDictionary<string, Object> options, IDomain domain)
        {
            List<Setting> result = new List<Setting>();
            if (options == null)
            {
                return result.ToArray();
            }
            foreach (var pair in options)
            {
                if (pair.Value == null)
                {
                    Log.Warn("NULL value for parameter: {0}", pair.Key);
                    continue;
                }
                Setting setting = new Setting();
                switch (pair.Key)
                {
                    case ExportSettings.CROP_AREA:
                        RectangleF crop = (RectangleF)pair.Value;
                        setting.SetCropArea(new ViewArea(crop.Left, crop.Top, crop.Right, crop.Bottom));
                        result.Add(setting);
                        break;
                    case ExportSettings.MASK_SPACE:
                        setting.SetMaskSpace(MakeMaskSpace((IEnumerable<PointF[]>)pair.Value));
                        result.Add(setting);
                        break;
                }
            }
            return result.ToArray();
        }
    }
}
