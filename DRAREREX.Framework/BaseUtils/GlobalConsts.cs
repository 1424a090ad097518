namespace DRAREREX.Framework.BaseUtils
{
    public static class GlobalConsts
    {
        /// <summary>The console tool (004) that other programs run, e.g. with --watermark.</summary>
        public const string CmdToolFileName = "CmdTool.exe";

        /// <summary>The client (001), as its process is named.</summary>
        public const string MainProgramFileName = "Arkiv.exe";
    }
}
