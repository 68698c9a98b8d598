// Stand-in for TextMesh Pro (namespace TMPro): text components keep their text and style, and
// every regeneration lays the text out as one quad of four vertices per visible character
// (fixed advance of half the font size, one font size per line) in textInfo, so code that moves
// vertices works on real arrays. Rich-text tags are skipped; <br> and '\n' break lines.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514,
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int lineNumber;
        public int materialReferenceIndex;
        public int vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topRight;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[] { new TMP_MeshInfo { mesh = new Mesh(), vertices = new Vector3[0] } };
    }

    // TMP's delegate list: one registration per delegate, called in order.
    public class FastAction<A>
    {
        private readonly List<Action<A>> delegates = new List<Action<A>>();

        public void Add(Action<A> rhs)
        {
            if (!delegates.Contains(rhs))
            {
                delegates.Add(rhs);
            }
        }

        public void Remove(Action<A> rhs)
        {
            delegates.Remove(rhs);
        }

        public void Call(A param)
        {
            foreach (Action<A> d in delegates.ToArray())
            {
                d(param);
            }
        }

        internal void Clear()
        {
            delegates.Clear();
        }
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();

        static TMPro_EventManager()
        {
            EngineHost.Resetting += TEXT_CHANGED_EVENT.Clear;
        }

        public static void ON_TEXT_CHANGED(UnityEngine.Object obj)
        {
            TEXT_CHANGED_EVENT.Call(obj);
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = string.Empty;
        private float m_FontSize = 36f;
        private TextAlignmentOptions m_Alignment = TextAlignmentOptions.TopLeft;
        private readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (newText == m_Text)
                {
                    return;
                }
                m_Text = newText;
                // Unlike TMP, which only marks the text dirty and rebuilds it at the next canvas
                // or render update, this setter lays the text out at once, so textInfo is current
                // right after the assignment. The fontSize and alignment setters do the same, and
                // they rebuild even when the value is unchanged.
                ForceMeshUpdate();
            }
        }

        public float fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; ForceMeshUpdate(); }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; ForceMeshUpdate(); }
        }

        // The same object for the component's whole life: callers keep a reference to it.
        public TMP_TextInfo textInfo
        {
            get { return m_TextInfo; }
        }

        public Mesh mesh
        {
            get { return m_TextInfo.meshInfo[0].mesh; }
        }

        // As TMP does, an enabled text regenerates its mesh (a clone starts with an empty one).
        protected virtual void OnEnable()
        {
            ForceMeshUpdate();
        }

        // Regenerates the layout, uploads it to the mesh and raises TEXT_CHANGED_EVENT.
        public void ForceMeshUpdate()
        {
            List<char> chars = new List<char>();
            string s = m_Text;
            for (int i = 0; i < s.Length; i++)
            {
                // Any text between '<' and the next '>' is dropped here, whereas TMP drops only
                // tags it recognises and shows unknown ones as literal text.
                if (s[i] == '<')
                {
                    int close = s.IndexOf('>', i + 1);
                    if (close > i)
                    {
                        if (string.Equals(s.Substring(i + 1, close - i - 1).Trim(), "br", StringComparison.OrdinalIgnoreCase))
                        {
                            chars.Add('\n');
                        }
                        i = close;
                        continue;
                    }
                }
                chars.Add(s[i]);
            }

            int count = chars.Count;
            TMP_CharacterInfo[] info = new TMP_CharacterInfo[count];
            List<TMP_LineInfo> lines = new List<TMP_LineInfo>();
            int lineStart = 0;
            for (int i = 0; i < count; i++)
            {
                if (chars[i] == '\n' || i == count - 1)
                {
                    lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = i, characterCount = i - lineStart + 1 });
                    lineStart = i + 1;
                }
            }

            float advance = m_FontSize * 0.5f;
            float lineHeight = m_FontSize;
            bool centred = m_Alignment == TextAlignmentOptions.Center;
            float top = centred ? lines.Count * lineHeight * 0.5f : 0f;
            List<Vector3> vertices = new List<Vector3>();
            for (int l = 0; l < lines.Count; l++)
            {
                TMP_LineInfo line = lines[l];
                float x = centred ? -line.characterCount * advance * 0.5f : 0f;
                float yTop = top - l * lineHeight;
                for (int i = line.firstCharacterIndex; i <= line.lastCharacterIndex; i++)
                {
                    char c = chars[i];
                    bool visible = !char.IsWhiteSpace(c);
                    Vector3 bl = new Vector3(x, yTop - lineHeight, 0f);
                    Vector3 tr = new Vector3(x + advance, yTop, 0f);
                    info[i] = new TMP_CharacterInfo
                    {
                        character = c,
                        index = i,
                        isVisible = visible,
                        lineNumber = l,
                        materialReferenceIndex = 0,
                        vertexIndex = vertices.Count,
                        bottomLeft = bl,
                        topRight = tr,
                    };
                    if (visible)
                    {
                        vertices.Add(bl);
                        vertices.Add(new Vector3(bl.x, tr.y, 0f));
                        vertices.Add(tr);
                        vertices.Add(new Vector3(tr.x, bl.y, 0f));
                    }
                    x += advance;
                }
            }

            m_TextInfo.characterCount = count;
            m_TextInfo.characterInfo = info;
            m_TextInfo.lineCount = lines.Count;
            m_TextInfo.lineInfo = lines.ToArray();
            m_TextInfo.meshInfo[0].vertices = vertices.ToArray();
            // Only vertex positions reach the mesh, whereas TMP also fills its triangles, UVs and
            // colours.
            m_TextInfo.meshInfo[0].mesh.vertices = vertices.ToArray();
            TMPro_EventManager.ON_TEXT_CHANGED(this);
        }

        // Uploads a mesh edited by the caller as the geometry of the given sub-mesh.
        public void UpdateGeometry(Mesh mesh, int index)
        {
            if (index < 0 || index >= m_TextInfo.meshInfo.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            // Nothing is drawn: the given mesh simply replaces meshInfo[index].mesh, so the mesh
            // property returns it afterwards, whereas TMP hands the mesh to the renderer.
            m_TextInfo.meshInfo[index].mesh = mesh;
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
