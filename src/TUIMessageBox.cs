/*
 * Message box dialog whose setters fill the title, the message and up to three button captions;
 * each setter skips a field left unassigned in the inspector.
 */
using UnityEngine;

public class TUIMessageBox : TUIDialog {

    
    [SerializeField]
    private TUILabel lblTileMsg;
    
    [SerializeField]
    private TUILabel lblMsg;
    
    [SerializeField]
    private TUIButton BtnCallBack1;
    
    [SerializeField]
    private TUIButton BtnCallBack2;
    
    [SerializeField]
    private TUIButton BtnCallBack3;


    public void SetTileMessage(string msg)
    {
        if (lblTileMsg!=null)
        {
            lblTileMsg.text = msg;
        }
    }

    public void SetMessage(string msg)
    {
        if (lblMsg!=null)
        {
            lblMsg.text = msg;
        }
    }

    /// <summary>
    /// The defaults give "Yes" and "No" to the first two buttons; the third defaults to an empty
    /// caption, which blanks its text.
    /// </summary>
    public void SetBtnCallBack1(string btnText = "Yes")
    {
        if (BtnCallBack1 != null)
        {
            BtnCallBack1.text = btnText;
        }
    }

    public void SetBtnCallBack2(string btnText = "No")
    {
        if (BtnCallBack2 != null)
        {
            BtnCallBack2.text = btnText;
        }
    }

    public void SetBtnCallBack3(string btnText = "")
    {
        if (BtnCallBack3 != null)
        {
            BtnCallBack3.text = btnText;
        }
    }

}
