// Stand-in for TextMeshPro (TMPro): TMP_Text / TextMeshProUGUI hold their text and settings; the text info
// (characters without TextMeshPro's own rich-text tags, lines, one page, a quad of vertices per character)
// is rebuilt from the text, and TMPro_EventManager.TEXT_CHANGED_EVENT is raised when it is. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        TMP_TextInfo m_textInfo;
        string m_infoText;

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public void SetText(string sourceText) { text = sourceText; }
        public float alpha { get { return m_Color.a; } set { var c = m_Color; c.a = value; color = c; } }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; } }
        public float fontSizeMin { get { return m_fontSizeMin; } set { m_fontSizeMin = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        /// <summary>
        /// Stored but not read anywhere in this stub, whereas TextMeshPro hides the characters past
        /// this count.
        /// </summary>
        public int maxVisibleCharacters { get; set; } = 99999;
        public int pageToDisplay { get; set; } = 1;

        public TMP_TextInfo textInfo { get { if (m_textInfo == null || m_infoText != m_text) ForceMeshUpdate(); return m_textInfo; } }

        // TextMeshPro's own tags are not shown; any other <...> is shown as it is.
        static readonly Regex s_tags = new Regex(@"<\/?(b|i|u|s|color|size|alpha|font|align|sprite|link|mark|sup|sub|br|style|voffset|cspace|nobr|lowercase|uppercase|smallcaps|line-height|indent|margin|pos|space|width|rotate)(=[^>]*)?>|<#[0-9a-fA-F]+>", RegexOptions.IgnoreCase);

        public void ForceMeshUpdate()
        {
            m_infoText = m_text;
            string shown = s_tags.Replace(m_text, "");
            var info = new TMP_TextInfo();
            info.characterCount = shown.Length;
            info.characterInfo = new TMP_CharacterInfo[shown.Length];
            for (int i = 0; i < shown.Length; i++)
                info.characterInfo[i] = new TMP_CharacterInfo { character = shown[i], isVisible = !char.IsWhiteSpace(shown[i]), vertexIndex = 4 * i };
            // Only newline characters split lines here, whereas TextMeshPro also wraps at the text
            // box width, so long text can report fewer lines than TextMeshPro would; empty text
            // gives 0.
            info.lineCount = shown.Length == 0 ? 0 : shown.Split('\n').Length;
            info.pageCount = 1;
            info.pageInfo = new[] { new TMP_PageInfo { lastCharacterIndex = shown.Length - 1 } };
            // Vertex positions and colors stay zero because nothing is laid out, whereas
            // TextMeshPro fills in each character's quad.
            var mesh = new TMP_MeshInfo { vertices = new Vector3[4 * shown.Length], colors32 = new Color32[4 * shown.Length], mesh = new Mesh() };
            info.meshInfo = new[] { mesh };
            m_textInfo = info;
            TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
        }

        /// <summary>
        /// Both methods do nothing in this stub; in TextMeshPro they push changed vertex data into
        /// the text's mesh.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
        public void UpdateGeometry(Mesh mesh, int index) { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, Uv0 = 2, Uv2 = 4, Uv4 = 8, Colors32 = 16, All = 255 }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public int pageCount;
        public TMP_CharacterInfo[] characterInfo;
        public TMP_PageInfo[] pageInfo;
        public TMP_MeshInfo[] meshInfo;

        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            var copy = new TMP_MeshInfo[meshInfo.Length];
            for (int i = 0; i < copy.Length; i++)
                copy[i] = new TMP_MeshInfo { vertices = (Vector3[])meshInfo[i].vertices.Clone(), colors32 = (Color32[])meshInfo[i].colors32.Clone(), mesh = meshInfo[i].mesh };
            return copy;
        }
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public bool isVisible;
        public int materialReferenceIndex;
        public int vertexIndex;
    }

    public struct TMP_PageInfo
    {
        public int lastCharacterIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public class FastAction<A>
    {
        readonly List<Action<A>> m_actions = new List<Action<A>>();
        public void Add(Action<A> rhs) { if (!m_actions.Contains(rhs)) m_actions.Add(rhs); }
        public void Remove(Action<A> rhs) { m_actions.Remove(rhs); }
        public void Call(A a) { foreach (var act in m_actions.ToArray()) act(a); }
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
