using Database;

namespace GameLogic
{
    /// <summary>
    /// Texts of the error codes the server sends (and of the client's own codes): the text is the
    /// server string with the code's number, shown as a floating tip.
    /// </summary>
    public static class ErrorCode
    {
        /// <summary>
        /// Error codes the client raises itself.
        /// </summary>
        public enum ClientError
        {
            ErrCode_NoKingWorshipChance = 90001,
        }

        public enum ClientErrorCode
        {
            SkyLand_Info = 90101,
        }

        /// <summary>
        /// The text of code and how to show it (PromptMode bits). Returns false, with the text
        /// "Error code" and no prompt mode, when the code has no text.
        /// </summary>
        public static bool GetCodeDesc(int code, out string desc, out int promptMode)
        {
            Cfgserverstrings cfg = Cfgserverstrings.Get(code);
            if (cfg != null && !string.IsNullOrEmpty(cfg.chs))
            {
                desc = Cfgserverstrings.Localize(cfg.chs);
                promptMode = (int)PromptMode.FloatBlueTips;
                return true;
            }
            desc = "Error " + code;
            promptMode = 0;
            return false;
        }
    }
}
