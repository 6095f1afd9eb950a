/*
 * Exercises the update message box: each Enable call shows one of its three button sets, each
 * answer runs the matching handler and destroys the box, and open boxes keep the screen awake
 * until thirty game seconds pass or every box has closed. Every test builds its boxes through
 * NewBox.
 */
using UnityEngine;
using Xunit;

public class MessageBoxTests
{
    // The box as its prefab builds it: three inactive button sets and a label.
    static UIPanelUpdateMessageBox NewBox()
    {
        UIPanelUpdateMessageBox box = new GameObject("box").AddComponent<UIPanelUpdateMessageBox>();
        box.MB_OK = new GameObject("MB_OK");
        box.MB_YESNO = new GameObject("MB_YESNO");
        box.MB_OKCANCEL = new GameObject("MB_OKCANCEL");
        box.MB_OK.SetActive(false);
        box.MB_YESNO.SetActive(false);
        box.MB_OKCANCEL.SetActive(false);
        box.Txt_Message = new GameObject("label").AddComponent<UILabel>();
        return box;
    }

    [Fact]
    public void EachButtonSetShowsAloneAndTheHintGoesToTheLabel()
    {
        UIPanelUpdateMessageBox ok = NewBox(), yesNo = NewBox(), okCancel = NewBox();
        ok.EnabelYes();
        yesNo.EnabelYesNO();
        okCancel.EnableYesCancle();
        ok.SetHint("update?");

        Assert.Equal(new[] { true, false, false }, new[] { ok.MB_OK.activeSelf, ok.MB_YESNO.activeSelf, ok.MB_OKCANCEL.activeSelf });
        Assert.Equal(new[] { false, true, false }, new[] { yesNo.MB_OK.activeSelf, yesNo.MB_YESNO.activeSelf, yesNo.MB_OKCANCEL.activeSelf });
        Assert.Equal(new[] { false, false, true }, new[] { okCancel.MB_OK.activeSelf, okCancel.MB_YESNO.activeSelf, okCancel.MB_OKCANCEL.activeSelf });
        Assert.Equal("update?", ok.Txt_Message.text);
        // Every box is closed at the end so none stays open into later tests, which watch the
        // shared sleep timeout that open boxes hold.
        foreach (UIPanelUpdateMessageBox box in new[] { ok, yesNo, okCancel })
            box.OnCANCEL();
    }

    [Theory]
    [InlineData("OnYES", 1, 0)]
    [InlineData("OnOK", 1, 0)]
    [InlineData("OnNO", 0, 1)]
    [InlineData("OnCANCEL", 0, 0)]
    public void AnAnswerRunsItsHandlerAndClosesTheBox(string answer, int yes, int no)
    {
        // bare has no handlers set, so it shows that an answer with no handler still closes the
        // box without failing.
        UIPanelUpdateMessageBox box = NewBox(), bare = NewBox();
        int yesCalls = 0, noCalls = 0;
        box.SetYesHandle(() => yesCalls++);
        box.SetNoHandle(() => noCalls++);

        // The answer method is looked up by name, so each InlineData string must match a public
        // method of the box.
        typeof(UIPanelUpdateMessageBox).GetMethod(answer).Invoke(box, null);
        typeof(UIPanelUpdateMessageBox).GetMethod(answer).Invoke(bare, null);

        Assert.Equal((yes, no), (yesCalls, noCalls));
        // Unity's overloaded == reports a destroyed object as null, so these two checks show that
        // both boxes were destroyed.
        Assert.True(box == null);
        Assert.True(bare == null);
    }

    [Fact]
    public void TheScreenStaysAwakeForThirtySecondsOfGameTimeOrUntilEveryBoxCloses()
    {
        ECTimeManager tm = new ECTimeManager();
        tm.TimeScale = 0.5f;
        try
        {
            UIPanelUpdateMessageBox box = NewBox();
            Engine.Frame(1);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            // Sixty frames of 1 at time scale 0.5 make thirty game seconds, and the screen is
            // still held awake at that limit; the sixty-first frame passes it.
            for (int i = 0; i < 59; i++)
                Engine.Frame(1);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Engine.Frame(1);
            Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
            box.OnOK();
            Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
        }
        finally
        {
            // Restored in finally so a failing assertion cannot leave game time at half speed for
            // the checks below or for later tests.
            tm.TimeScale = 1;
        }

        UIPanelUpdateMessageBox first = NewBox(), second = NewBox();
        Engine.Frame(1);
        first.OnCANCEL();
        // With one of two boxes still open the screen stays awake; only the last close gives back
        // the system setting.
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        second.OnNO();
        Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
    }
}
