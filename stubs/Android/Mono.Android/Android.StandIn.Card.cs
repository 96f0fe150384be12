// Stand-in only (no Android counterpart): an NFC card of the simulated device, kept in a card file (JSON).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Android.StandIn
{
    /// <summary>
    /// A card file: type (desfire, ntag213, mifareclassic1k), uid and the memory of that type, byte
    /// strings in hex. Missing memory is the factory state.
    /// </summary>
    internal sealed class CardFile
    {
        public string Type { get; set; }
        public byte[] Uid { get; set; }
        public List<DesfireApplication> Applications { get; set; }
        public List<byte[]> Pages { get; set; }
        public List<ClassicSector> Sectors { get; set; }
    }

    /// <summary>
    /// A card in the reader's field. Every change of its memory is written back to its file at once.
    /// </summary>
    internal abstract class Card
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = true,
            Converters = { new HexConverter() }
        };

        private readonly string _path;
        protected readonly CardFile Memory;

        protected Card(string path, CardFile memory)
        {
            _path = path;
            Memory = memory;
        }

        /// <summary>
        /// False once the card is lifted from the reader.
        /// </summary>
        public bool Present { get; set; } = true;

        public byte[] Uid
        {
            get { return Memory.Uid; }
        }

        public abstract string[] TechList { get; }

        public static Card Load(string path)
        {
            CardFile memory = JsonSerializer.Deserialize<CardFile>(File.ReadAllText(path), Options);
            switch (memory.Type)
            {
                case "desfire":
                    return new DesfireCard(path, memory);
                case "ntag213":
                    return new Ntag213Card(path, memory);
                case "mifareclassic1k":
                    return new MifareClassicCard(path, memory);
                default:
                    throw new InvalidDataException("unknown card type " + memory.Type);
            }
        }

        public void CheckPresent()
        {
            if (!Present)
                throw new Android.Nfc.TagLostException();
        }

        /// <summary>
        /// The reader activates the card (Connect): what the card keeps only while powered is gone.
        /// </summary>
        public abstract void Activate();

        /// <summary>
        /// One frame to the card and its answer.
        /// </summary>
        public abstract byte[] Transceive(byte[] frame);

        protected void Save()
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(Memory, Options));
        }

        private sealed class HexConverter : JsonConverter<byte[]>
        {
            public override byte[] Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                return Convert.FromHexString(reader.GetString());
            }

            public override void Write(Utf8JsonWriter writer, byte[] value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(Convert.ToHexString(value));
            }
        }
    }
}
