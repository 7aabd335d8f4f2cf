/*
 * Lists four container kinds: none, object, array and constructor.
 */
using System;
using System.Text.Json;
using MongoDB.Bson;
using MongoDB.Bson.IO;

namespace BsonConverter
{
    internal enum MongoContainerType
    {
        None,
        Object,
        Array,
        Constructor
    }
}
