/*
 * A window that puts the text it is given into its EndText child.
 */
using VallezaFramework;
using UnityEngine.UI;

public class Report : BaseWindow
{
    private Text _endText;

    protected override void InitView()
    {
        BindUi(ref _endText, "EndText");
    }

    [AddListenerEvent]
    private void SetEndText(string text)
    {
        _endText.text = text;
    }
}
