/*
 * Shows text in a child TextMeshProUGUI, animates the words inside custom tags by moving or
 * recolouring their glyph vertices every frame, and can reveal the text one character at a time.
 * SetText stops any running work and sets the text. When animating, it calls applyAnims, which
 * strips the tags, finds the tagged words in the stripped text and starts the animate coroutine.
 * TypeText then runs TypeTextCharByChar, which keeps every character hidden until animate has
 * drawn its first frame. Skip stops both coroutines and reveals everything at once, and TMP's
 * text-changed event makes animate re-cache vertex positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class TextAnimation : MonoBehaviour
{
    public const float PRINT_DELAY = 0.02f;
    private TextMeshProUGUI m_textMeshProRef;
    [SerializeField] [ReadOnly] private string m_printingText;
    [SerializeField] [ReadOnly] private int m_characterCount;
    private float m_defaultPrintDelay;
    /// <summary>
    /// Characters after which typing pauses for twice the normal delay.
    /// </summary>
    private readonly List<char> m_punctutationCharacters = new List<char> {'.', ',', '!', '?', ':'};
    [ReadOnly] private bool m_isTyping;
    /// <summary>
    /// Both events start with empty handlers so they can be raised with no subscribers.
    /// </summary>
    public event Action OnCharacterPrinted = () => { };
    public event Action OnPrintCompleted = () => { };
    public bool IsTyping => m_isTyping;
    private bool m_hasTextChanged;
    /// <summary>
    /// Set by animate after its first frame; TypeTextCharByChar waits for it before revealing
    /// characters.
    /// </summary>
    [SerializeField] [ReadOnly] private bool m_startedAnimation;
    private Coroutine m_typeTextCoroutine;
    private Coroutine m_animCoroutine;

    /// <summary>
    /// Looks the text component up among children on first use and caches it; Unity's null check
    /// makes it look again if the cached one was destroyed.
    /// </summary>
    public TextMeshProUGUI m_textMeshPro
    {
        get
        {
            if (m_textMeshProRef == null)
            {
                m_textMeshProRef = GetComponentInChildren<TextMeshProUGUI>();
            }

            return m_textMeshProRef;
        }
    }

    private void OnEnable()
    {
        // The TMP event is static, so the handler is added while enabled and removed on disable.
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }

    private void OnDisable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
    }

    private void ON_TEXT_CHANGED(UnityEngine.Object obj)
    {
        if (obj == m_textMeshPro)
        {
            m_hasTextChanged = true;
        }
    }


    public void SetText(string p_text, bool p_animate = true)
    {
        // Old coroutines are stopped first so they never write to the new text's mesh.
        cleanup();

        m_textMeshPro.text = p_text;
        m_textMeshPro.ForceMeshUpdate();

        // m_characterCount is set again only by applyAnims, so it stays 0 when the text is not
        // animated or is empty.
        m_characterCount = 0;

        m_startedAnimation = false;
        if (p_animate && m_textMeshPro.textInfo.characterCount > 0)
        {
            applyAnims();
        }
    }

    public void TypeText(string p_text, float p_printDelay = -1)
    {
        SetText(p_text);

        // Non-positive delays fall back to PRINT_DELAY, so the default -1 gives 0.02 seconds per
        // character.
        m_defaultPrintDelay = p_printDelay > 0 ? p_printDelay : PRINT_DELAY;


        m_typeTextCoroutine = StartCoroutine(TypeTextCharByChar());
    }

    public void Skip()
    {
        cleanup();

        // Shows every character counted by applyAnims and raises OnPrintCompleted even if no
        // typing was running.
        m_textMeshPro.maxVisibleCharacters = m_characterCount;
        m_textMeshPro.ForceMeshUpdate();

        m_isTyping = false;
        OnPrintCompleted();
    }

    private void applyAnims()
    {
        var animTags = new List<TagInfo>();

        List<TMP_CharacterInfo> p_original = m_textMeshPro.textInfo.characterInfo.ToList();
        // First pass: each '<' in the rendered characters is paired with the next '>', and the
        // text between them goes to TagInfo.getTagInfo. For characters '<x>hey</x>' starting at
        // index 3, the inner string is 'x'. If it is recognised, the next '<' at 9 closes it,
        // giving startingIndex 6, length 3 and words 'hey'.
        for (int i = 0; i < p_original.Count; i++)
        {
            if (p_original[i].character == '<')
            {
                var startidx = i;
                var endidx = p_original.FindIndex(startidx, x => x.character == '>');

                int len = endidx - startidx - 1;
                int loc0 = startidx + 1;
                string str0 = string.Empty;
                for (int j = loc0; j < loc0 + len; j++)
                {
                    str0 += p_original[j].character;
                }

                TagInfo tagInfo = TagInfo.getTagInfo(str0);

                if (tagInfo.tagType != TagType.NONE)
                {
                    int tagEndIdx = p_original.FindIndex(endidx, x => x.character == '<');

                    tagInfo.startingIndex = endidx + 1;
                    tagInfo.length = tagEndIdx - endidx - 1;

                    for (int j = tagInfo.startingIndex;
                        j < tagInfo.startingIndex + tagInfo.length;
                        j++)
                    {
                        tagInfo.words += p_original[j].character;
                    }

                    animTags.Add(tagInfo);
                }
            }
        }

        // The second pass collects every complete bracketed string, opening or closing, recognised
        // or not, so that all of them can be removed from the text.
        var tagStrings = new List<string>();
        for (int i = 0; i < p_original.Count; i++)
        {
            if (p_original[i].character == '<')
            {
                var startidx = i;
                var endidx = p_original.FindIndex(startidx, x => x.character == '>');

                int len = endidx - startidx + 1;
                int loc0 = startidx;
                string str0 = string.Empty;
                for (int j = loc0; j < loc0 + len; j++)
                {
                    str0 += p_original[j].character;
                }

                tagStrings.Add(str0);
            }
        }


        // Remove Tags from the text
        string p_newText = m_textMeshPro.text;
        for (int i = 0; i < tagStrings.Count; i++)
        {
            if (!string.IsNullOrEmpty(tagStrings[i]))
            {
                p_newText = p_newText.Replace(tagStrings[i], string.Empty);
            }
        }

        m_textMeshPro.text = p_newText;
        m_textMeshPro.ForceMeshUpdate();

        // Character info is re-read from the stripped text, because the first-pass indices no
        // longer match it.
        p_original = m_textMeshPro.textInfo.characterInfo.ToList();
        int tagName = 0;
        // For each tag with words, every position holding the first letter of its words is tested
        // against them. A match records j and j + words.Length as the tag's range, and a later
        // match replaces an earlier one. At most animTags.Count ranges are recorded in total.
        for (int i = 0; i < animTags.Count; i++)
        {
            TagInfo info = animTags[i];
            if (string.IsNullOrEmpty(info.words))
            {
                continue;
            }

            for (int j = 0; j < p_original.Count; j++)
            {
                bool isTag = p_original[j].character == info.words[0];
                if (!isTag)
                {
                    continue;
                }


                for (int k = 0; k < info.words.Length; k++)
                {
                    if (j + k >= p_original.Count)
                    {
                        isTag = false;
                        break;
                    }

                    isTag = p_original[j + k].character == info.words[k];
                }

                if (isTag && tagName < animTags.Count)
                {
                    info.startingIndex = j;
                    info.endingIndex = j + info.words.Length;
                    tagName++;
                }
            }
        }

        // The count comes from the stripped text, so Skip and typing ignore the removed tag
        // characters.
        m_characterCount = m_textMeshPro.textInfo.characterCount;


        m_animCoroutine = StartCoroutine(animate(animTags));
    }


    private IEnumerator animate(List<TagInfo> animTags)
    {
        yield return new WaitForEndOfFrame();

        m_textMeshPro.ForceMeshUpdate();
        TMP_TextInfo textInfo = m_textMeshPro.textInfo;
        int loopCount = 0;
        m_hasTextChanged = true;
        // After one end-of-frame wait, the mesh is rebuilt and its vertices are copied as rest
        // positions, which every frame's offsets start from.
        TMP_MeshInfo[] cacheMeshInfo = textInfo.CopyMeshInfoVertexData();

        while (true)
        {
            // Rest positions are copied again after the text changes; otherwise glyphs would be
            // moved relative to the old layout.
            if (m_hasTextChanged)
            {
                cacheMeshInfo = textInfo.CopyMeshInfoVertexData();
                m_hasTextChanged = false;
            }

            for (int i = 0; i < animTags.Count; i++)
            {
                TagInfo animTag = animTags[i];
                for (int j = animTag.startingIndex; j < animTag.endingIndex; j++)
                {
                    TMP_CharacterInfo charInfo = m_textMeshPro.textInfo.characterInfo[j];

                    if (!charInfo.isVisible)
                    {
                        continue;
                    }

                    int matIndex = charInfo.materialReferenceIndex;
                    int vertIndex = charInfo.vertexIndex;
                    Vector3[] cachedVerts = cacheMeshInfo[matIndex].vertices;

                    // Vertices 0 and 2 are opposite corners of the glyph quad, so their midpoint
                    // is its centre. The quad is taken from the cached rest positions, so offsets
                    // never pile up across frames. It is moved so that centre sits at the origin,
                    // transformed, and moved back.
                    Vector3 charMid = (cachedVerts[vertIndex] + cachedVerts[vertIndex + 2]) / 2;

                    Vector3 offset = charMid;
                    Vector3[] vertices = textInfo.meshInfo[matIndex].vertices;

                    vertices[vertIndex] = cachedVerts[vertIndex] - offset;
                    vertices[vertIndex + 1] = cachedVerts[vertIndex + 1] - offset;
                    vertices[vertIndex + 2] = cachedVerts[vertIndex + 2] - offset;
                    vertices[vertIndex + 3] = cachedVerts[vertIndex + 3] - offset;

                    float offsetAmt = 0;
                    var matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
                    if (animTag.animationName.Equals("side-to-side"))
                    {
                        // PingPong runs from 0 to 1 and back every two seconds, and SmoothStep
                        // maps it to a shift from -1 to 1; at Time.time 0.5 the shift is 0.
                        offsetAmt = Mathf.SmoothStep(-1f, 1, Mathf.PingPong(Time.time, 1));
                        matrix = Matrix4x4.TRS(Vector3.right * offsetAmt, Quaternion.identity, Vector3.one);
                    }
                    else if (animTag.animationName.Equals("jitterX"))
                    {
                        // A new random shift of up to half a unit is drawn for every glyph each
                        // frame.
                        var jitter = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, 0);
                        matrix = Matrix4x4.TRS(jitter, Quaternion.identity, Vector3.one);
                    }
                    else if (animTag.animationName.Equals("jitterY"))
                    {
                        var jitter = new Vector3(0, UnityEngine.Random.Range(-0.5f, 0.5f), 0);
                        matrix = Matrix4x4.TRS(jitter, Quaternion.identity, Vector3.one);
                    }
                    else if (animTag.animationName.Equals("color-green-white"))
                    {
                        var colors = textInfo.meshInfo[matIndex].colors32;

                        // The colour is blended away from white by the same 0-to-1 ping-pong,
                        // written to all four vertices and pushed for this glyph.
                        Color32 lerpColor = Color.Lerp(
                            Color.white,
                            ColorUtils.ToColor("#99ffa6"),
                            Mathf.PingPong(Time.time, 1));
                        colors[vertIndex] = lerpColor;
                        colors[vertIndex + 1] = lerpColor;
                        colors[vertIndex + 2] = lerpColor;
                        colors[vertIndex + 3] = lerpColor;
                        m_textMeshPro.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
                    }

                    vertices[vertIndex] = matrix.MultiplyPoint3x4(vertices[vertIndex]);
                    vertices[vertIndex + 1] = matrix.MultiplyPoint3x4(vertices[vertIndex + 1]);
                    vertices[vertIndex + 2] = matrix.MultiplyPoint3x4(vertices[vertIndex + 2]);
                    vertices[vertIndex + 3] = matrix.MultiplyPoint3x4(vertices[vertIndex + 3]);

                    vertices[vertIndex] += offset;
                    vertices[vertIndex + 1] += offset;
                    vertices[vertIndex + 2] += offset;
                    vertices[vertIndex + 3] += offset;
                }
            }

            for (int i = 0; i < textInfo.meshInfo.Length; i++)
            {
                TMP_MeshInfo meshInfo = textInfo.meshInfo[i];

                meshInfo.mesh.vertices = meshInfo.vertices;
                m_textMeshPro.UpdateGeometry(meshInfo.mesh, i);
            }

            loopCount++;

            yield return new WaitForEndOfFrame();

            // Set only after the first animated frame has been drawn, which releases
            // TypeTextCharByChar; the loop runs until cleanup stops it.
            m_startedAnimation = true;
        }
    }

    /// <summary>
    /// Stops both coroutines if they are running and clears the flag that typing waits on.
    /// </summary>
    public void cleanup()
    {
        m_startedAnimation = false;
        if (m_typeTextCoroutine != null)
        {
            StopCoroutine(m_typeTextCoroutine);
            m_typeTextCoroutine = null;
        }

        if (m_animCoroutine != null)
        {
            StopCoroutine(m_animCoroutine);
            m_animCoroutine = null;
        }
    }


    private IEnumerator TypeTextCharByChar()
    {
        m_isTyping = true;

        // While animate exists but has not drawn a frame, all characters stay hidden; with no
        // animation coroutine, typing starts at once.
        while (!m_startedAnimation && m_animCoroutine != null)
        {
            m_textMeshPro.maxVisibleCharacters = 0;
            yield return new WaitForEndOfFrame();
        }

        int totalVisibleCharacters = m_characterCount; // Get # of Visible Character in text object
        int counter = 1;
        int visibleCount = 0;

        // On later pages typing starts after the previous page's last character. If page 1 ends at
        // index 49 and page 2 at 99, showing page 2 runs maxVisibleCharacters from 50 to 100.
        if (m_textMeshPro.textInfo.pageCount > 1 && m_textMeshPro.pageToDisplay > 1)
        {
            visibleCount = m_textMeshPro.textInfo.pageInfo[m_textMeshPro.pageToDisplay - 2].lastCharacterIndex;
            counter = visibleCount + 1;
        }

        if (m_textMeshPro.textInfo.pageCount > 1)
        {
            totalVisibleCharacters = m_textMeshPro.textInfo.pageInfo[m_textMeshPro.pageToDisplay - 1].lastCharacterIndex + 1;
        }

        while (visibleCount < totalVisibleCharacters)
        {
            // While counter stays at or below the total, the modulo leaves it unchanged, so each
            // step shows one more character.
            visibleCount = counter % (totalVisibleCharacters + 1);

            m_textMeshPro.maxVisibleCharacters = visibleCount; // How many characters should TextMeshPro display?

            AudioController.Play("Tally-Ecto");

            // The character just revealed decides the wait: with the default delay, 0.04 seconds
            // after punctuation and 0.02 otherwise.
            if (m_punctutationCharacters.Contains(m_textMeshPro.textInfo.characterInfo[visibleCount - 1].character))
            {
                yield return new WaitForSeconds(m_defaultPrintDelay * 2);
            }
            else
            {
                yield return new WaitForSeconds(m_defaultPrintDelay);
            }

            counter += 1;

            OnCharacterPrinted();
        }

        m_isTyping = false;
        OnPrintCompleted();
    }

    private float getPrintDelay(char p_characterToPrint)
    {
        if (m_punctutationCharacters.Contains(p_characterToPrint))
        {
            return m_defaultPrintDelay * 8;
        }
        else
        {
            return m_defaultPrintDelay;
        }
    }
}
