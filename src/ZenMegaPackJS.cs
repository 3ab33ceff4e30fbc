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
    public void Add(string key, int[] value)
    {
        var arrCard = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var c in value)
        {
            arrCard.Add(c);
        }
        AddField(key, arrCard);
    }
}


public static class ZenMessagePack
{
    static SerializationContext context = new SerializationContext();

    public static T DeserializeObject<T>(byte[] payLoadBytes, int payloadType)
    {
        if (payloadType == 2)
        {
            string content = System.Text.Encoding.UTF8.GetString(payLoadBytes, 0, payLoadBytes.Length);
            return JsonUtility.FromJson<T>(content);
        }
        else if (payloadType == 3)
        {
            try
            {
                MessagePackObject mp = Unpacking.UnpackObject(new MemoryStream(payLoadBytes));
                UIHelper.Log("--Payload: " + mp.ToString());


                string Token = mp.ToString();
                T response = JsonUtility.FromJson<T>(Token);
                return response;

            }
            catch (Exception e)
            {
                UIHelper.Log("---------------DeserializeObject (2 param): throw Ex: " + e.Message);
            }
        }
        return default(T);
    }

    public static JSONObject DeserializeObject(byte[] payLoadBytes)
    {
        try
        {
            MessagePackObject mp = Unpacking.UnpackObject(new MemoryStream(payLoadBytes));
            UIHelper.Log("--Payload: " + mp.ToString());


            string Token = mp.ToString();
            JSONObject response = new JSONObject(Token);
            return response;

        }
        catch (Exception e)
        {
            UIHelper.Log("---------------DeserializeObject (1 param): throw Ex: " + e.Message);
        }
        return null;
    }

    public static MemoryStream SerializeObject<T>(T obj)
    {
        string content = string.Empty;
        content = UnityEngine.JsonUtility.ToJson(obj);
        MemoryStream mstream = SerializeObject(content);
        return mstream;
    }

    public static MemoryStream SerializeObject(string message)
    {
        MemoryStream mstream = new MemoryStream();
        MessagePackSerializer<string> serializer = MessagePackSerializer.Get<string>();
        serializer.Pack (mstream, message); //Note pack do not clear stream  memeory
        return mstream;
    }


}
