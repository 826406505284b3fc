/*
 * Reached by the CloseMessage message that MessageCheckBox buttons send upwards; it then shows the
 * next message.
 */
using UnityEngine;

public class MessageBoxController : UIWrapper<MessageCheckBox>
{
    private void CloseMessage()
    {
        if (view == null)
        {
            return;
        }

        ShowNext();
    }
}
