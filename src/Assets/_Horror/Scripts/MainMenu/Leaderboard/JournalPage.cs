/// <summary>
/// Base journal page that shows itself on OpenPage and hides itself on ClosePage.
/// </summary>
public class JournalPage : ViewComponent
{
    public bool IsLoading;

    public virtual void OpenPage()
    {
        TomUtils.SetActive(this, true);
    }

    public virtual void ClosePage()
    {
        TomUtils.SetActive(this, false);
    }
}
