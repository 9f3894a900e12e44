/*
 * Reads a Tiled JSON map with System.Text.Json into plain fields: map and tile size, and layers
 * holding tile data or objects. Per global tile id it stores tile properties and collision boxes,
 * plus a lookup from a tile's uid property to its id. The static helpers turn missing or mistyped
 * values into 0, an empty string or an empty sequence instead of throwing. Nothing keeps a
 * JsonElement, so all data stays usable after the document is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

public class TiledMap
{
    public string name;
    public int width;
    public int height;
    public int tilewidth;
    public int tileheight;
    public TiledLayer[] layers;
    /// <summary>
    /// Filled from each tile's uid property; a later tile with the same uid overwrites the earlier
    /// id.
    /// </summary>
    public Dictionary<string, int> uidToGid = new Dictionary<string, int>();

    private Dictionary<int, TiledProperties> m_tileProperties = new Dictionary<int, TiledProperties>();
    private Dictionary<int, TiledCollisionInfo> m_tileCollisions = new Dictionary<int, TiledCollisionInfo>();

    public TiledMap(string p_name, string p_json)
    {
        name = p_name;
        using (JsonDocument doc = JsonDocument.Parse(p_json))
        {
            JsonElement root = doc.RootElement;
            width = GetInt(root, "width");
            height = GetInt(root, "height");
            tilewidth = GetInt(root, "tilewidth");
            tileheight = GetInt(root, "tileheight");

            List<TiledLayer> layerList = new List<TiledLayer>();
            foreach (JsonElement layer in Items(root, "layers"))
            {
                layerList.Add(new TiledLayer(layer));
            }
            layers = layerList.ToArray();

            foreach (JsonElement tileset in Items(root, "tilesets"))
            {
                int firstGid = GetInt(tileset, "firstgid");
                foreach (JsonElement tile in Items(tileset, "tiles"))
                {
                    // Tileset ids are local; firstgid 33 with id 4 gives global id 37.
                    int gid = firstGid + GetInt(tile, "id");
                    TiledProperties properties = new TiledProperties(tile);
                    // A later tileset claiming the same gid overwrites the entry.
                    m_tileProperties[gid] = properties;
                    if (properties.contains("uid"))
                    {
                        uidToGid[properties.getProperty<string>("uid")] = gid;
                    }

                    JsonElement group;
                    // Only tiles with an objectgroup get collision info; for others,
                    // getTileCollisionInfo returns null.
                    if (tile.TryGetProperty("objectgroup", out group))
                    {
                        TiledCollisionInfo collision = new TiledCollisionInfo();
                        foreach (JsonElement box in Items(group, "objects"))
                        {
                            collision.boxes.Add(new Rect(GetFloat(box, "x"), GetFloat(box, "y"), GetFloat(box, "width"), GetFloat(box, "height")));
                        }
                        m_tileCollisions[gid] = collision;
                    }
                }
            }
        }
    }

    public TiledProperties getTileProperties(int p_gid)
    {
        TiledProperties properties;
        // Null for a gid not listed in any tileset's tiles array.
        return m_tileProperties.TryGetValue(p_gid, out properties) ? properties : null;
    }

    public TiledCollisionInfo getTileCollisionInfo(int p_gid)
    {
        TiledCollisionInfo collision;
        return m_tileCollisions.TryGetValue(p_gid, out collision) ? collision : null;
    }

    internal static IEnumerable<JsonElement> Items(JsonElement p_parent, string p_name)
    {
        JsonElement array;
        // A missing or non-array member yields nothing, so callers loop zero times.
        if (p_parent.TryGetProperty(p_name, out array) && array.ValueKind == JsonValueKind.Array)
        {
            foreach (JsonElement item in array.EnumerateArray())
            {
                yield return item;
            }
        }
    }

    internal static string GetString(JsonElement p_parent, string p_name)
    {
        JsonElement value;
        if (!p_parent.TryGetProperty(p_name, out value))
        {
            return "";
        }
        // Non-strings come back as raw JSON: 3 gives "3", true gives "true", null gives "null"; a
        // missing member gives an empty string.
        return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
    }

    internal static float GetFloat(JsonElement p_parent, string p_name)
    {
        JsonElement value;
        // Only JSON numbers are read; a string such as "5" gives 0.
        return p_parent.TryGetProperty(p_name, out value) && value.ValueKind == JsonValueKind.Number ? value.GetSingle() : 0f;
    }

    internal static int GetInt(JsonElement p_parent, string p_name)
    {
        // The cast truncates toward zero, so 12.9 becomes 12.
        return (int)GetFloat(p_parent, p_name);
    }
}

public class TiledLayer
{
    public const uint FLIP_FLAGS = 0xE0000000; // horizontal, vertical and diagonal flips in a gid's top bits

    public string name;
    public string type; // "tilelayer" or "objectgroup"
    public int width;
    public int height;
    public uint[] data;
    public List<TiledObject> objects = new List<TiledObject>();

    public TiledLayer(JsonElement p_layer)
    {
        name = TiledMap.GetString(p_layer, "name");
        type = TiledMap.GetString(p_layer, "type");
        width = TiledMap.GetInt(p_layer, "width");
        height = TiledMap.GetInt(p_layer, "height");

        List<uint> cells = new List<uint>();
        // Object groups, or data that is not an array, leave data empty.
        foreach (JsonElement cell in TiledMap.Items(p_layer, "data"))
        {
            // Read as uint because flip flags set the top bit; GetUInt32 throws for a value that
            // is not an integer in uint range.
            cells.Add(cell.GetUInt32());
        }
        data = cells.ToArray();

        foreach (JsonElement obj in TiledMap.Items(p_layer, "objects"))
        {
            objects.Add(new TiledObject(obj));
        }
    }

    // without its flip flags; 0: empty
    public int getTileId(int p_index)
    {
        // Masking keeps the low 29 bits: 0x80000005 gives 5.
        return (int)(data[p_index] & ~FLIP_FLAGS);
    }
}

public class TiledObject
{
    public enum ObjectType
    {
        ENTITY,
        PATH
    }

    public struct Point
    {
        public float x;
        public float y;
    }

    public string name;
    public string type;
    public float x;
    public float y;
    public float width;
    public float height;
    public Point[] polyline; // points relative to (x, y), in pixels; null unless the object is a path
    public TiledProperties customProperties;
    public ObjectType objectType;

    public TiledObject(JsonElement p_object)
    {
        name = TiledMap.GetString(p_object, "name");
        type = TiledMap.GetString(p_object, "type");
        x = TiledMap.GetFloat(p_object, "x");
        y = TiledMap.GetFloat(p_object, "y");
        width = TiledMap.GetFloat(p_object, "width");
        height = TiledMap.GetFloat(p_object, "height");
        // Always non-null; empty when the object has no properties.
        customProperties = new TiledProperties(p_object);

        JsonElement points;
        // Any polyline member makes a PATH, even one that is not an array, which leaves an empty
        // point list.
        if (p_object.TryGetProperty("polyline", out points))
        {
            List<Point> list = new List<Point>();
            foreach (JsonElement point in TiledMap.Items(p_object, "polyline"))
            {
                list.Add(new Point { x = TiledMap.GetFloat(point, "x"), y = TiledMap.GetFloat(point, "y") });
            }
            polyline = list.ToArray();
        }
        objectType = polyline != null ? ObjectType.PATH : ObjectType.ENTITY;
    }
}

// as Tiled writes them: [{ "name", "type", "value" }], or in old exports { name: value }
public class TiledProperties
{
    private Dictionary<string, string> m_values = new Dictionary<string, string>();

    public TiledProperties(JsonElement p_owner)
    {
        JsonElement properties;
        if (!p_owner.TryGetProperty("properties", out properties))
        {
            return;
        }

        // Other kinds of value leave the properties empty.
        if (properties.ValueKind == JsonValueKind.Array)
        {
            foreach (JsonElement property in properties.EnumerateArray())
            {
                // Values are stored as text; a repeated name keeps the last value.
                m_values[TiledMap.GetString(property, "name")] = TiledMap.GetString(property, "value");
            }
        }
        else if (properties.ValueKind == JsonValueKind.Object)
        {
            foreach (JsonProperty property in properties.EnumerateObject())
            {
                // In old exports each member's value is read through GetString, so numbers become
                // their raw text.
                m_values[property.Name] = TiledMap.GetString(properties, property.Name);
            }
        }
    }

    public bool contains(string p_name)
    {
        return m_values.ContainsKey(p_name);
    }

    public T getProperty<T>(string p_name)
    {
        string value;
        if (!m_values.TryGetValue(p_name, out value))
        {
            // A missing name gives default(T): 0 for int, null for string.
            return default(T);
        }
        // Invariant culture makes "1.5" parse as 1.5 under any locale. Boolean values arrive as
        // "true" or "false" and convert to bool. Text that does not parse throws.
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}

// in pixels from the tile's top left corner
public class TiledCollisionInfo
{
    public List<Rect> boxes = new List<Rect>();
}
