namespace JallaTia.Enums
{
    /// <summary>
    /// نتیجه اعتبارسنجی ایمیل کاربر در وب سرویس
    /// </summary>
    public enum AccesFunctionType
    {
        True,
        NOEmail,
        EmailExpired,
        StopUserByAdmin,
        UnknowOccuredInValidate
    }
}
