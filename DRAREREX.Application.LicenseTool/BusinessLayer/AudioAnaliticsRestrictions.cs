/*
 * Carries four integer audio analytics counts as settable properties and, through IsEmpty, reports
 * whether every one of them is zero.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRAREREX.Application.LicenseTool.Contracts;

namespace DRAREREX.Application.LicenseTool.BusinessLayer
{
    public class AudioAnaliticsRestrictions : IAudioAnaliticsRestrictions
    {
        public int GlassBreakageDetector { get; set; }

        public int CarAlarmsDetector { get; set; }

        public int AggressionEngineDetector { get; set; }

        public int AudioAnaliticsEngines { get; set; }

        public override string ToString()
        {
            var sb = new Dictionary<string, int>()
                .Where(item => item.Value != 0)
                .Aggregate(new StringBuilder(),
                    (sb2, pair) => sb2.Append(string.Format("{0}={1},", pair.Key, pair.Value)));            
            
            if (sb.Length > 0)
            {
                // Drops the comma left after the last appended pair, so "a=1,b=2," becomes
                // "a=1,b=2".
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        public bool IsEmpty()
        {
            // True only when all four counts are zero; any non-zero count, negative included,
            // makes it false.
            return AudioAnaliticsEngines == 0
            && GlassBreakageDetector == 0
            && CarAlarmsDetector == 0
            && AggressionEngineDetector == 0;
        }
    }
}
