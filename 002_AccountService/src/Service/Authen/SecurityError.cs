namespace Service.Authen
{
    /// <summary>
    /// Errors of the sign-in, thrown with their Code as the exception message.
    /// </summary>
    public class SecurityError
    {
        public static readonly SecurityError Error = new SecurityError(1);
        public static readonly SecurityError InValidKey = new SecurityError(4);

        public int Code { get; private set; }

        private SecurityError(int code)
        {
            Code = code;
        }
    }
}
