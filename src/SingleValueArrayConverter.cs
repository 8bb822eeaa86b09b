/*
 * Lets Json.NET read a T[] from either a single JSON object, which is wrapped as a one-element
 * array, or a JSON array; writing is passed straight to the serializer.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class SingleValueArrayConverter<T> : JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, value);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
	    T[] retVal = new T[0];

		if(JsonToken.StartObject == reader.TokenType)
		{
			T item = serializer.Deserialize<T>(reader);
		
			return new T[1] { item };
		}
		else if (JsonToken.StartArray == reader.TokenType)
		{
			return serializer.Deserialize<T[]>(reader);
		}

        // Any other token, such as null or a string, yields an empty array.
        return retVal;
    }

    public override bool CanConvert(Type objectType)
    {
        return(objectType == typeof(T[]));
    }
}
