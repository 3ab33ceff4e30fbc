/*
 * One lobby player row: inviting sends a play request for ID, shows a toast, starts the row's
 * animator, destroys the row after a second, and asks InviteFriend to recount.
 */
using UnityEngine;

public class cellInviteFriend : MonoBehaviour
{
    public UnityEngine.UI.Image avatar;
    public UnityEngine.UI.Text textCoin;
    public UnityEngine.UI.Text textChip;
    public UnityEngine.UI.Text textName;
    public int ID;
    public void inviteFriend()
    {
        friendRequest request = new friendRequest();
        request.friendId = ID;
        TemplateWarpRequestBuilder.inviteToPlay(request);
        UIHelper.Toast("Mời chơi thành công", -130);
        this.GetComponent<Animator>().enabled = true;
        Destroy(gameObject, 1f);
        InviteFriend.ins.delaySetText();
    }
}
