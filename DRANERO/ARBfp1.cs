/*
 * Holds the source text of two ARB_fragment_program filters and hands each out as ASCII bytes.
 * Both read the frame only from texture[0] as a RECT texture, where coordinates are in texels, so
 * an offset such as {2, -1, 0, 0} added to fragment.texcoord[0] moves exactly two pixels right and
 * one up. Each program writes one filtered color per fragment from a fixed neighbourhood of taps.
 * The getters build a new byte array from the static string on every read, so callers may keep or
 * change the array they receive.
 */
using System;
using System.Text;

namespace DRANERO
{
	/// <summary>
	/// Holds the ARB fragment programs used to filter video frames drawn from a rectangle texture:
	/// one for contrast and one for sharpness. The strength of each filter is read from program.local[0].
	/// </summary>
	public class ARBfp1
	{
		//----------------------------------
		// Static methods
		//----------------------------------
	
		/// <summary>
		/// Returns the OpenGL fragment program that applies contrast.
		/// </summary>
		/// <returns>ASCII bytes of an OpenGL fragment program</returns>
		public static byte[] ContrastProgram
		{
            // The contrast program sums a weighted 5x5 neighbourhood. The corners (±2,±2) weigh
            // -1, taps like (±1,±2) and (±2,±1) weigh -3, the taps two pixels straight out weigh
            // -4, the four direct neighbours weigh +6 and the centre weighs +21. The diagonal
            // (±1,±1) taps are never sampled. The weights add to -4 - 24 - 16 + 24 + 21 = 1. On a
            // flat area of value v the sum is therefore v, and only edges and texture are pushed
            // apart.
            get
            {
                // After the kernel sum, t still holds the centre sample. LRP_SAT then gives
                // coef*res + (1-coef)*t, clamped to [0,1], with coef = local[0] * 0.25. A strength
                // of 0 returns the original pixel, and 4 returns the full kernel output. For
                // example, 2 gives an even mix. Alpha is copied from the centre sample, so the
                // filter never changes transparency. The string holds only ASCII characters, so
                // the encoding keeps every byte.
                return Encoding.ASCII.GetBytes(contrast);
            }
		}
	
		/// <summary>
		/// Returns the OpenGL fragment program that applies sharpening.
		/// </summary>
		/// <returns>ASCII bytes of an OpenGL fragment program</returns>
        public static byte[] SharpnessProgram
        {
            // In the sharpness program, su is the spread (max minus min) of the nine 16-tap sums
            // divided by 16, worked out per channel. The CMP chain keeps the earlier amp while su
            // is below each threshold, because CMP picks its first operand when its source is
            // negative. This gives amp = 0 below 0.008, then 1, 2, 4 and 8 up to 0.063. It falls
            // back to 4 from 0.251, to 2 from 0.753 and to 0 from 0.878. For example, su = 0.1
            // gives 8. Both flat areas and very strong edges get little or no sharpening.
            get
            {
                // The strength in local[0] scales amp. lp22 (the 16-pixel ring of the 5x5 window)
                // plus c33 (its inner 3x3) covers all 25 pixels, so multiplying by 0.04 gives the
                // 5x5 mean. The result is centre*(amp+1) - amp*mean, which equals centre +
                // amp*(centre - mean). For a centre of 0.6, a mean of 0.5 and amp 2, that is 0.8.
                // MOV_SAT clamps to [0,1]. Alpha is filtered like the colour channels.
                return Encoding.ASCII.GetBytes(sharpness);
                
            }
        }
	
		//-------------------------------------
		// String members
		//-------------------------------------

        private static string contrast = "!!ARBfp1.0" +
            "TEMP coordTmp,t,res;" +

            // need to a minus 2 out of here to keep some video borders clean
            "ADD coordTmp, fragment.texcoord[0], {-2, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MUL res, t, -1;" +

            "ADD coordTmp, fragment.texcoord[0], {2, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -1, res;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -1, res;" +

            "ADD coordTmp, fragment.texcoord[0], {2, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -1, res;" +

            "ADD coordTmp, fragment.texcoord[0], {-1, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {1, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {2, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {2, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {-1, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {1, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -3, res;" +

            "ADD coordTmp, fragment.texcoord[0], {0, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -4, res;" +

            "ADD coordTmp, fragment.texcoord[0], {0, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -4, res;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -4, res;" +

            "ADD coordTmp, fragment.texcoord[0], {2, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, -4, res;" +

            "ADD coordTmp, fragment.texcoord[0], {0, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, 6, res;" +

            "ADD coordTmp, fragment.texcoord[0], {0, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, 6, res;" +

            "ADD coordTmp, fragment.texcoord[0], {-1, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, 6, res;" +

            "ADD coordTmp, fragment.texcoord[0], {1, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MAD res, t, 6, res;" +

            "TEX t, fragment.texcoord[0], texture[0], RECT;" +
            "MAD res, t, 21, res;" +
            
            "TEMP coef;" +

            "MUL coef, program.local[0], 0.25;" +
            "LRP_SAT res, coef, res, t;" +

            "MOV res.w, t.w;" +

            "MOV result.color, res;" +

            "END";

        /// <summary>
        /// First, c33 sums the 3x3 block around the pixel and centr keeps the centre. u1/u2, d1/d2,
        /// l1/l2 and r1/r2 are 3-pixel strips two and three steps up, down, left and right. Each
        /// lpXY is built from four strips and then four corner taps, so it always holds 16 samples.
        /// X gives the horizontal place (1 left, 2 middle, 3 right) and Y the vertical place (1 up,
        /// 2 middle, 3 down). lp22 becomes the 16-pixel outer ring of the 5x5 window. The corner
        /// taps go into every sum that shares them.
        /// </summary>
        private static string sharpness = "!!ARBfp1.0" + 
            "TEMP coordTmp,t;" +
            "TEMP lp11, lp21, lp31;" +
            "TEMP lp12, lp22, lp32;" +
            "TEMP lp13, lp23, lp33;" +
            "TEMP c, c33, centr;" +
            "TEMP u1, d1, l1, r1;" +
            "TEMP u2, d2, l2, r2;" +
            "TEMP mi, ma;" +

            // do it the same way as in contrast
            "ADD coordTmp, fragment.texcoord[0], {-1, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV c33, t;" +

            "ADD coordTmp, fragment.texcoord[0], {0, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +

            "ADD coordTmp, fragment.texcoord[0], {1, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-1, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +

            "ADD coordTmp, fragment.texcoord[0], {0, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +
            "MOV centr, t;" +

            "ADD coordTmp, fragment.texcoord[0], {1, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-1, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +

            "ADD coordTmp, fragment.texcoord[0], {0, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +

            "ADD coordTmp, fragment.texcoord[0], {1, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD c33, c33, t;" +

            /* Up */

            "ADD coordTmp, fragment.texcoord[0], {-1, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV u1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {0, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD u1, u1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {1, -2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD u1, u1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-1, -3, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV u2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {0, -3, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD u2, u2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {1, -3, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD u2, u2, t;" +

            /* Down */

            "ADD coordTmp, fragment.texcoord[0], {-1, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV d1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {0, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD d1, d1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {1, 2, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD d1, d1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-1, 3, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV d2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {0, 3, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD d2, d2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {1, 3, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD d2, d2, t;" +

            /* Left */

            "ADD coordTmp, fragment.texcoord[0], {-2, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV l1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD l1, l1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD l1, l1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-3, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV l2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-3, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD l2, l2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {-3, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD l2, l2, t;" +

            /* Right */

            "ADD coordTmp, fragment.texcoord[0], {2, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV r1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {2, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD r1, r1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {2, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD r1, r1, t;" +

            "ADD coordTmp, fragment.texcoord[0], {3, -1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "MOV r2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {3, 0, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD r2, r2, t;" +

            "ADD coordTmp, fragment.texcoord[0], {3, 1, 0, 0};" +
            "TEX t, coordTmp, texture[0], RECT;" +
            "ADD r2, r2, t;" +

            /* line 1, pixel 1 */
            "MOV lp11, l1;" +
            "ADD lp11, lp11, l2;" +
            "ADD lp11, lp11, u1;" +
            "ADD lp11, lp11, u2;" +

            /* line 2, pixel 1 */
            "MOV lp21, l1;" +
            "ADD lp21, lp21, r1;" +
            "ADD lp21, lp21, u1;" +
            "ADD lp21, lp21, u2;" +

            /* line 3, pixel 1 */
            "MOV lp31, r1;" +
            "ADD lp31, lp31, r2;" +
            "ADD lp31, lp31, u1;" +
            "ADD lp31, lp31, u2;" +

            /* line 1, pixel 2 */
            "MOV lp12, l1;" +
            "ADD lp12, lp12, l2;" +
            "ADD lp12, lp12, u1;" +
            "ADD lp12, lp12, d1;" +

            /* line 2, pixel 2 */
            "MOV lp22, l1;" +
            "ADD lp22, lp22, r1;" +
            "ADD lp22, lp22, u1;" +
            "ADD lp22, lp22, d1;" +

            /* line 3, pixel 2 */
            "MOV lp32, r1;" +
            "ADD lp32, lp32, r2;" +
            "ADD lp32, lp32, u1;" +
            "ADD lp32, lp32, d1;" +

            /* line 1, pixel 3 */
            "MOV lp13, l1;" +
            "ADD lp13, lp13, l2;" +
            "ADD lp13, lp13, d1;" +
            "ADD lp13, lp13, d2;" +

            /* line 2, pixel 3 */
            "MOV lp23, l1;" +
            "ADD lp23, lp23, r1;" +
            "ADD lp23, lp23, d1;" +
            "ADD lp23, lp23, d2;" +

            /* line 3, pixel 3 */
            "MOV lp33, r1;" +
            "ADD lp33, lp33, r2;" +
            "ADD lp33, lp33, d1;" +
            "ADD lp33, lp33, d2;" +

            /* Row UP */
            /* line 1, pixel 1 */
            "ADD coordTmp, fragment.texcoord[0], {-3, -3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp11, lp11, c;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, -3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp11, lp11, c;" +
            "ADD lp21, lp21, c;" +

            /* line 1, pixel 1, line 1, pixel 2 */
            "ADD coordTmp, fragment.texcoord[0], {-3, -2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp11, lp11, c;" +
            "ADD lp12, lp12, c;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, -2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp11, lp11, c;" +
            "ADD lp12, lp12, c;" +
            "ADD lp21, lp21, c;" +
            "ADD lp22, lp22, c;" +

            "ADD coordTmp, fragment.texcoord[0], {3, -3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp31, lp31, c;" +

            "ADD coordTmp, fragment.texcoord[0], {2, -3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp31, lp31, c;" +
            "ADD lp21, lp21, c;" +

            "ADD coordTmp, fragment.texcoord[0], {3, -2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp31, lp31, c;" +
            "ADD lp32, lp32, c;" +

            "ADD coordTmp, fragment.texcoord[0], {2, -2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp31, lp31, c;" +
            "ADD lp21, lp21, c;" +
            "ADD lp32, lp32, c;" +
            "ADD lp22, lp22, c;" +

            /* --------------------------
            Row DOWN
            -------------------------- */

            "ADD coordTmp, fragment.texcoord[0], {-3, 3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp13, lp13, c;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, 3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp13, lp13, c;" +
            "ADD lp23, lp23, c;" +

            "ADD coordTmp, fragment.texcoord[0], {-3, 2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp13, lp13, c;" +
            "ADD lp12, lp12, c;" +

            "ADD coordTmp, fragment.texcoord[0], {-2, 2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp13, lp13, c;" +
            "ADD lp12, lp12, c;" +
            "ADD lp23, lp23, c;" +
            "ADD lp22, lp22, c;" +

            "ADD coordTmp, fragment.texcoord[0], {3, 3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp33, lp33, c;" +

            "ADD coordTmp, fragment.texcoord[0], {2, 3, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp33, lp33, c;" +
            "ADD lp23, lp23, c;" +

            "ADD coordTmp, fragment.texcoord[0], {3, 2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp33, lp33, c;" +
            "ADD lp32, lp32, c;" +

            "ADD coordTmp, fragment.texcoord[0], {2, 2, 0, 0};" +
            "TEX c, coordTmp, texture[0], RECT;" +
            "ADD lp33, lp33, c;" +
            "ADD lp32, lp32, c;" +
            "ADD lp23, lp23, c;" +
            "ADD lp22, lp22, c;" +




            /* -------------------
            * Min is found
            ------------------- */
            "MIN mi, lp11, lp21;" +
            "MIN mi, mi, lp31;" +
            "MIN mi, mi, lp12;" +
            "MIN mi, mi, lp22;" +
            "MIN mi, mi, lp32;" +
            "MIN mi, mi, lp13;" +
            "MIN mi, mi, lp23;" +
            "MIN mi, mi, lp33;" +

            /* -----------------
            * Max is found
            ----------------- */
            "MAX ma, lp11, lp21;" +
            "MAX ma, ma, lp31;" +
            "MAX ma, ma, lp12;" +
            "MAX ma, ma, lp22;" +
            "MAX ma, ma, lp32;" +
            "MAX ma, ma, lp13;" +
            "MAX ma, ma, lp23;" +
            "MAX ma, ma, lp33;" +


            /* ---------------------
            * Compute amp
            -------------------- */
            "TEMP su, amp;" +
            "ADD su, ma, -mi;" +
            "MUL su, su, 0.0625;" +

            "TEMP co;" +
            "ADD co, su, -0.008;" +
            "CMP amp, co, 0, 1;" +
            "ADD co, su, -0.016;" +
            "CMP amp, co, amp, 2;" +
            "ADD co, su, -0.031;" +
            "CMP amp, co, amp, 4;" +
            "ADD co, su, -0.063;" +
            "CMP amp, co, amp, 8;" +
            "ADD co, su, -0.251;" +
            "CMP amp, co, amp, 4;"  +
            "ADD co, su, -0.753;" +
            "CMP amp, co, amp, 2;"  +
            "ADD co, su, -0.878;" +
            "CMP amp, co, amp, 0;" +

            /* ---------------------
            * Apply sharpness
            --------------------- */
            "MUL amp, amp, program.local[0];" +
            "ADD lp22, lp22, c33;" +
            "MUL lp22, lp22, 0.04;" +
            "MUL lp22, lp22, amp;" +
            "ADD amp, amp, 1;" +
            "MUL centr, centr, amp;" +
            "ADD centr, centr, -lp22;" +

            /* -------------------
            * Final
            ------------------ */
            "MOV_SAT result.color, centr;" +

            "END";
	}

}
