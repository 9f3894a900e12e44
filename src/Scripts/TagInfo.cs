/// <summary>
/// Turns a tag body into a TagInfo: only key anim with a single '=' gives ANIM and the name without
/// spaces or quotes (anim = "wave" gives wave); anything else stays NONE.
/// </summary>
public enum TagType
{
    NONE,
    ANIM
}

public class TagInfo
{
    public TagType tagType;
    public string animationName;
    public string words = string.Empty;
    public int startingIndex;
    public int endingIndex;
    public int length;

    public static TagInfo getTagInfo(string p_tag)
    {
        TagInfo info = new TagInfo();
        string[] parts = p_tag.Split('=');
        if (parts.Length == 2 && parts[0].Trim() == "anim")
        {
            info.tagType = TagType.ANIM;
            info.animationName = parts[1].Trim().Trim('"');
        }
        return info;
    }
}
