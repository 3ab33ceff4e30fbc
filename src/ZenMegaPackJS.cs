/*
 * Converts messages between game objects and the wire format. ZenDictionary builds a JSON object
 * that ToStream sends as one MessagePack-packed string. ZenMessagePack reads payloads by content
 * type: JSON bytes are decoded as UTF-8, and MessagePack bytes are unpacked and their string form
 * is parsed as JSON. Deserialization errors in the MessagePack paths are logged, and the caller
 * gets default or null back.
 */
using System;
using System.IO;
using System.Text;
using MsgPack;
using MsgPack.Serialization;

using UnityEngine;


public class ZenDictionary : JSONObject
{
    public ZenDictionary() : base(JSONObject.Type.OBJECT)
    {
    }

    public MemoryStream ToStream()
    {
        // Sends the object's printed JSON text as a single MessagePack string, not as a
        // MessagePack map.
        return ZenMessagePack.SerializeObject(Print());
    }

    public void Add(string key, string value)
    {
        AddField(key, value);
    }
    public void Add(string key, int value)
    {
        AddField(key, value);
    }
	public void Add(string key, long value)
	{
		AddField(key, value);
	}
    public void Add(string key, double value)
    {
        // The value is narrowed to float before being stored, so doubles lose precision beyond
        // about seven significant digits.
        Add(key, (float)value);
    }
    public void Add(string key, float value)
    {
        AddField(key, value);
    }
    public void Add(string key, bool value)
    {
        AddField(key, value);
    }
    /// <summary>
    /// Copies each element into a new JSON array. A null array throws in the foreach.
    /// </summary>
    public void Add(string key, int[] value)
    {
        var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var item in value)
        {
            jsonArray.Add(item);
        }
        AddField(key, jsonArray);
    }
}


public static class ZenMessagePack
{
    static SerializationContext context = new SerializationContext();

    public static T DeserializeObject<T>(byte[] payLoadBytes, int payloadType)
    {
        // The JSON branch is not inside the try, so a JsonUtility parse error there reaches the
        // caller instead of being logged.
        if (payloadType == (int)WarpContentTypeCode.JSON)
        {
            string content = System.Text.Encoding.UTF8.GetString(payLoadBytes, 0, payLoadBytes.Length);
            return JsonUtility.FromJson<T>(content);
        }
        else if (payloadType == (int)WarpContentTypeCode.MESSAGE_PACK)
        {
            try
            {
                MessagePackObject mp = Unpacking.UnpackObject(new MemoryStream(payLoadBytes));
                UIHelper.Log("--Payload: " + mp.ToString());


                string json = mp.ToString();
                return JsonUtility.FromJson<T>(json);

            }
            catch (Exception e)
            {
                UIHelper.Log("---------------DeserializeObject (2 param): throw Ex: " + e.Message);
            }
        }
        // Also reached when payloadType matches neither content type.
        return default(T);
    }

    public static JSONObject DeserializeObject(byte[] payLoadBytes)
    {
        try
        {
            MessagePackObject mp = Unpacking.UnpackObject(new MemoryStream(payLoadBytes));
            UIHelper.Log("--Payload: " + mp.ToString());


            string json = mp.ToString();
            return new JSONObject(json);

        }
        catch (Exception e)
        {
            UIHelper.Log("---------------DeserializeObject (1 param): throw Ex: " + e.Message);
        }
        return null;
    }

    /// <summary>
    /// Turns obj into JSON with JsonUtility and packs that text as a MessagePack string.
    /// </summary>
    public static MemoryStream SerializeObject<T>(T obj)
    {
        string content = UnityEngine.JsonUtility.ToJson(obj);
        return SerializeObject(content);
    }

    public static MemoryStream SerializeObject(string message)
    {
        MemoryStream mstream = new MemoryStream();
        MessagePackSerializer<string> serializer = MessagePackSerializer.Get<string>();
        serializer.Pack (mstream, message); //Note pack do not clear stream  memeory
        // The stream is returned with its position at the end of what was written, so a reader has
        // to seek back to 0 first; ToArray works without doing so.
        return mstream;
    }


}
