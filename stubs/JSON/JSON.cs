// Stand-in for the public-domain JSON decoder that the game shipped beside its scripts. Parsing is
// handed to System.Text.Json and the result converted to the decoder's shapes: objects become
// Hashtables, arrays ArrayLists, numbers doubles, and strings, true/false and null stay as they
// are. A failed decode returns null and keeps the character index of the error and a snippet of
// the text from there.
using System;
using System.Collections;
using System.Text;
using System.Text.Json;

public static class JSON
{
    const int snippetLength = 20;

    static int lastErrorIndex = -1;
    static string lastErrorSnippet = string.Empty;

    public static object JsonDecode(string json)
    {
        lastErrorIndex = -1;
        lastErrorSnippet = string.Empty;
        if (json == null)
        {
            lastErrorIndex = 0;
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Convert(doc.RootElement);
            }
        }
        catch (JsonException e)
        {
            lastErrorIndex = CharIndex(json, e.LineNumber ?? 0, e.BytePositionInLine ?? 0);
        }
        lastErrorSnippet = json.Substring(lastErrorIndex, Math.Min(snippetLength, json.Length - lastErrorIndex));
        return null;
    }

    public static bool LastDecodeSuccessful() { return lastErrorIndex == -1; }

    /// <summary>Character index in the decoded text where the last decode failed, or -1.</summary>
    public static int GetLastErrorIndex() { return lastErrorIndex; }

    /// <summary>Up to 20 characters of the text from the error index on; empty after success.</summary>
    public static string GetLastErrorSnippet() { return lastErrorSnippet; }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable h = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = Convert(p.Value);
                return h;
            case JsonValueKind.Array:
                ArrayList a = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray()) a.Add(Convert(item));
                return a;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    // The reader reports a line (counted by '\n') and a UTF-8 byte offset within it; walk the
    // string to the character at that place.
    static int CharIndex(string text, long line, long bytePos)
    {
        int i = 0;
        for (long l = 0; l < line && i < text.Length; i++)
        {
            if (text[i] == '\n') l++;
        }
        long bytes = 0;
        while (i < text.Length && bytes < bytePos)
        {
            int chars = char.IsSurrogatePair(text, i) ? 2 : 1;
            bytes += Encoding.UTF8.GetByteCount(text.ToCharArray(i, chars));
            i += chars;
        }
        return i;
    }
}
