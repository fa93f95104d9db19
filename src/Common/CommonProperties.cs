namespace iwb.OpenSTAGE.Common
{
    /// <summary>
    /// Names and values shared by the starter
    /// </summary>
    public static class CommonProperties
    {
        // folders of the record store under Common Program Files
        public const string COMPANYNAME = "iwb";
        public const string FLDNAME = "Starter";

        // the main program, beside the starter
        public const string MAIN_EXE_NAME = "MainProgram.exe";

        public const int TRIAL_DAYS = 30;
    }
}
