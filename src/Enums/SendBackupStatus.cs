namespace JallaTia.Enums
{
    /// <summary>
    /// وضعیت ارسال پشتیبان در گزارش کار؛ مقدارها در فیلدهای عددی JobInfo نوشته می شوند
    /// </summary>
    public static class SendBackupStatus
    {
        public const int NotProcess = 0;
        public const int Process = 1;
        public const int Succeded = 2;
    }
}
