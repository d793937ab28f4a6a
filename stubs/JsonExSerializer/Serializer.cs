// Stand-in for JsonExSerializer.Serializer (the JsonExSerializer library is not served). Its
// one caller is 014 S_GetOutPutSQLInfo.JsonSerlizeMethon: a serializer bound to a type that turns
// JSON text into an object of that type. Newtonsoft.Json does the parsing (public fields included).
using System;
using Newtonsoft.Json;

namespace JsonExSerializer
{
    public class Serializer
    {
        private readonly Type type;

        public Serializer(Type type)
        {
            this.type = type;
        }

        public object Deserialize(string input)
        {
            return JsonConvert.DeserializeObject(input, type);
        }
    }
}
