/*
 * Checks the SimpleJSON library as the catalogue reads part data. It covers parsing text into a
 * node tree read by chained indexers, the null-like nodes given for missing keys, and escapes in
 * both directions. It also covers round-tripping through ToString, errors on malformed text,
 * creation of missing nodes on assignment, and the byte layout Serialize writes. Each test parses
 * its own text, so the tests share no state.
 */
using System;
using System.IO;
using SimpleJSON;
using Xunit;

namespace Tests
{
    public class SimpleJSONTests
    {
        [Fact]
        public void Parse_PartDataText_GivesTheValuesCallersRead()
        {
            // The text mixes the shapes readers meet: nested objects, a negative fraction, an
            // exponent number (2e1 reads as 20), booleans, an array of strings and an escaped
            // quote inside a string.
            JSONNode partData = JSON.Parse("""
                {
                  "version": 2,
                  "CameraData": {
                    "bXrayEnabled": true,
                    "bExplosionEnabled": false,
                    "Home": { "ZoomMin": 1.5, "ZoomMax": 10, "Position": { "x": -0.25, "y": 2e1, "z": 0 } }
                  },
                  "ProductMatrix": { "Rows": [ "Model,Size", "in,mm", "A1,12" ] },
                  "Gear": { "Name": "Gear \"B\"", "Qty": 4, "MultiMesh": "Gear,Shaft" }
                }
                """);

            JSONNode state = partData["CameraData"]["Home"];
            Assert.Equal(1.5f, state["ZoomMin"].AsFloat);
            Assert.Equal(10f, state["ZoomMax"].AsFloat);
            Assert.Equal(-0.25f, state["Position"]["x"].AsFloat);
            Assert.Equal(20f, state["Position"]["y"].AsFloat);
            Assert.True(partData["CameraData"]["bXrayEnabled"].AsBool);
            Assert.False(partData["CameraData"]["bExplosionEnabled"].AsBool);
            JSONArray rows = partData["ProductMatrix"]["Rows"].AsArray;
            Assert.Equal(3, rows.Count);
            Assert.Equal("A1,12", (string)rows[2]);
            Assert.Equal("Gear \"B\"", (string)partData["Gear"]["Name"]);
            // Concatenation goes through the node's string conversion, so a number node gives its
            // digits with no quotes around them.
            Assert.Equal("Qty: 4", "Qty: " + partData["Gear"]["Qty"]);
        }

        [Fact]
        public void MissingKeys_ChainedReads_CompareEqualToNullAndReadAsEmpty()
        {
            JSONNode partData = JSON.Parse("""{ "CameraData": { "Home": { "ZoomMin": 1 } }, "MultiMesh": null }""");

            // A chain of keys that do not exist still yields a node that can be indexed further,
            // so readers need not check each level before going deeper.
            JSONNode missing = partData["CameraData"]["Xray"]["Position"];
            Assert.True(missing == null);
            Assert.True(partData["ProductMatrix"] == null);
            // A JSON null literal compares equal to null just as a missing key does.
            Assert.True(partData["MultiMesh"] == null);
            // Conversions on the missing node give zero, false and the empty string instead of
            // throwing.
            Assert.Equal(0f, missing["x"].AsFloat);
            Assert.False(missing.AsBool);
            Assert.Equal("", (string)missing);
        }

        [Fact]
        public void StringEscapes_AreDecodedByParseAndWrittenBackByToString()
        {
            JSONNode node = JSON.Parse("""["q\"b\\s\/n\nt\tu\u00E9\uD83D\uDE00c\u0001"]""");

            Assert.Equal("q\"b\\s/n\nt\tu\u00E9\U0001F600c\u0001", (string)node[0]);
            Assert.Equal("[\"q\\\"b\\\\s/n\\nt\\tu\u00E9\U0001F600c\\u0001\"]", node.ToString());
        }

        [Fact]
        public void ToString_OutputParsesBackToTheSameTree()
        {
            // The tree holds an empty key, a trailing zero in 2.50, an exponent, empty containers,
            // a null and a control character.
            JSONNode node = JSON.Parse("""{"a": {"b": [1, 2.50, "x\"y", true, null, [], {}]}, "": -3e2, "c": "\u0007"}""");
            string compact = node.ToString();

            // Comparing the text before and after a second parse shows the compact output is a
            // fixed point of parse and write.
            Assert.Equal(compact, JSON.Parse(compact).ToString());
            // ToString with a string argument gives another form of output, which must parse back
            // to the same compact text.
            Assert.Equal(compact, JSON.Parse(node.ToString("")).ToString());
        }

        [Fact]
        public void Parse_MalformedText_ThrowsFormatException()
        {
            // An array closed by a brace and a string with no closing quote must both end in
            // FormatException.
            Assert.Throws<FormatException>(() => JSON.Parse("""{"Rows": ["a", "b"}"""));
            Assert.Throws<FormatException>(() => JSON.Parse("""{"Name": "Gear"""));
        }

        [Fact]
        public void LazyCreator_Assignment_CreatesTheMissingNodesInTheParent()
        {
            JSONNode root = JSON.Parse("{}");
            // Gear is missing from root, so this node is not yet part of root until something is
            // assigned through it.
            JSONNode lazy = root["Gear"];

            // The first assignment creates Gear and Position inside root; the second must reuse
            // that Position, or x would be lost from the expected text.
            lazy["Position"]["x"] = "1";
            lazy["Position"]["y"] = "2";

            // The compact form puts a space after the comma between object members, as the
            // expected text shows.
            Assert.Equal("""{"Gear":{"Position":{"x":"1", "y":"2"}}}""", root.ToString());
        }

        [Fact]
        public void Serialize_WritesTagThenValueForEachNode()
        {
            // Each node is read back as a tag byte, then for containers an Int32 count, with each
            // object key written as a BinaryWriter string before its value.
            MemoryStream stream = new MemoryStream();
            JSON.Parse("""{"n": 7, "a": ["s", true, 0.5]}""").Serialize(new BinaryWriter(stream));
            stream.Position = 0;
            BinaryReader reader = new BinaryReader(stream);

            Assert.Equal((byte)JSONBinaryTag.Class, reader.ReadByte());
            Assert.Equal(2, reader.ReadInt32());
            Assert.Equal("n", reader.ReadString());
            // 7 carries the int tag, while 0.5 further on carries the double tag and the string s
            // the plain value tag.
            Assert.Equal((byte)JSONBinaryTag.IntValue, reader.ReadByte());
            Assert.Equal(7, reader.ReadInt32());
            Assert.Equal("a", reader.ReadString());
            Assert.Equal((byte)JSONBinaryTag.Array, reader.ReadByte());
            Assert.Equal(3, reader.ReadInt32());
            Assert.Equal((byte)JSONBinaryTag.Value, reader.ReadByte());
            Assert.Equal("s", reader.ReadString());
            Assert.Equal((byte)JSONBinaryTag.BoolValue, reader.ReadByte());
            Assert.True(reader.ReadBoolean());
            Assert.Equal((byte)JSONBinaryTag.DoubleValue, reader.ReadByte());
            Assert.Equal(0.5, reader.ReadDouble());
            // Nothing follows the last value, so the layout has no trailer.
            Assert.Equal(stream.Length, stream.Position);
        }
    }
}
