/*
 * Opens windows by kind. Only PromptMsgUI is handled: its PromptMsgData text is shown as a dialog
 * through SystemMessageMgr with a confirm label appended. Any other kind does nothing.
 */
namespace Legend.Game
{
    public enum EnumUI
    {
        PromptMsgUI,
    }

    public class PromptMsgData
    {
        public string szMsg;

        public static PromptMsgData GenPromptWithOkay(string msg)
        {
            return new PromptMsgData { szMsg = msg };
        }
    }

    public class WndManager
    {
        public void ShowUI(EnumUI ui, object data)
        {
            switch (ui)
            {
                case EnumUI.PromptMsgUI:
                    // data must be a PromptMsgData, as GenPromptWithOkay builds it. Any other
                    // object throws InvalidCastException, and null throws NullReferenceException.
                    MonoSingleTon<SystemMessageMgr>.Instance.DialogShow(((PromptMsgData)data).szMsg + " [确定]");
                    break;
            }
        }
    }
}
