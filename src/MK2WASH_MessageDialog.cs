/*
 * Holds one public static flag, false at start, shared program-wide.
 */
namespace DMXUploader2._0.UI
{
    public class MK2WASH_MessageDialog
    {
        public static bool IS_RE_PLUG_FLAG = false;
    }
}
