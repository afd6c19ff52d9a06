/*
 * A window that shows the text it is given in its TimeOrScore child.
 */
using VallezaFramework;
using UnityEngine.UI;

public class Intercom : BaseWindow
{
    private Text _timeOrScore;

    protected override void InitView()
    {
        BindUi(ref _timeOrScore, "TimeOrScore");
    }

    [AddListenerEvent]
    private void ShowTimeOrScore(string text)
    {
        _timeOrScore.text = text;
    }
}
