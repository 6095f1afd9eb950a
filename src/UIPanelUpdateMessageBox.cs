/*
 * Message box panel: the caller activates one of three button groups, sets the text and optional
 * yes/no handlers, and each button runs its handler before the panel destroys its own GameObject.
 * While it exists it registers a sleep-timeout controller set to NeverSleep, released after 30
 * seconds or on destroy.
 */
using UnityEngine;
using System.Collections;
using System;

public class UIPanelUpdateMessageBox : MonoBehaviour
{
    public delegate void EventHandle();        

    public GameObject MB_OK;
    public GameObject MB_YESNO;
    public GameObject MB_OKCANCEL;


    public UILabel Txt_Message;
    private EventHandle eventYes;
    private EventHandle eventNo;

    int m_sleepId;

    IEnumerator DelayCall(float waitTime, Action action)
    {
        yield return new WaitForSeconds(waitTime);
        action();
    }

    void Start()
    {
        m_sleepId = SleepTimeoutManager.Instance.addController();
        SleepTimeoutManager.Instance.setController(m_sleepId, 30000, SleepTimeout.NeverSleep);
        // The coroutine belongs to this component, so if the panel is destroyed within 30 seconds
        // it never runs and OnDestroy releases the controller instead.
        StartCoroutine(DelayCall(30.0f, () =>
        {
            SleepTimeoutManager.Instance.removeController(m_sleepId);
        }));
    }

    void OnDestroy()
    {
        SleepTimeoutManager.Instance.removeController(m_sleepId);
    }

    void Awake()
    {

    }

    public void EnabelYes()
    {
        MB_OK.SetActive(true);
    }

    public void EnabelYesNO()
    {
        MB_YESNO.SetActive(true);
    }

    public void EnableYesCancle()
    {
        MB_OKCANCEL.SetActive(true);
    }

    public void OnYES()
    {
        if(null != eventYes)
        {
            eventYes();
        }
        OnClose();
    }
    
    public void OnNO()
    {
        if(null != eventNo)
        {
            eventNo();
        }
        OnClose();
    }       

    public void OnOK()
    {
        // OK shares the yes handler, while OnCANCEL closes without invoking either handler.
        OnYES();
    }
    public void OnCANCEL()
    {
        OnClose();
    }

    private void OnClose()
    {
        Destroy(gameObject);
    }

    public void SetHint(string str)
    {
        Txt_Message.text=str;
    }

    public void SetYesHandle(EventHandle yes)
    {
        eventYes=yes;
    }

    public void SetNoHandle(EventHandle no)
    {
        eventNo=no;
    }
}
