/// <summary>
/// Result constants compared with the int result codes of the server's replies.
/// </summary>
public class ResultCode
{
    public const WarpResponseResultCode NOT_CONNECTED = WarpResponseResultCode.NOT_CONNECTED;

    public class Result
    {
        public const int Ok = (int)WarpResponseResultCode.SUCCESS;
    }

    public class Error
    {
        public const int NoError = (int)WarpResponseResultCode.SUCCESS;
    }
}
