/*
 * Holds one public static flag, false at start, shared program-wide.
 */
namespace DMXUploader2._0.UI
{
    public class CountDownForm
    {
        public static bool COUNTDOWN_FINISH_FLAG = false;
    }
}
