/*
 * Round-trips values through Json.SerializeToString and Json.DeserializeFromString: plain
 * dictionaries, classes whose properties are opted in by attribute, and types that write and read
 * their own text through ICustomJsonSerialization, both alone and as fields of other objects.
 */
using System.Collections.Generic;
using Valtanix.Serialization.Json;
using Xunit;

public class JsonTests
{
    /// <summary>
    /// Only properties marked SerializeToJson or SerializeToJsonAs are written or read, so Secret
    /// is skipped in both directions.
    /// </summary>
    public class Receipt
    {
        [SerializeToJson]
        public string Product { get; set; }

        [SerializeToJsonAs(Alias = "cost")]
        public double Price { get; set; }

        public string Secret { get; set; }
    }

    public class Point : ICustomJsonSerialization
    {
        public int X;
        public int Y;

        /// <summary>
        /// Returns a whole JSON string literal including its quotes; X 3 and Y 4 give "3|4".
        /// </summary>
        public string SerializeToJson()
        {
            return "\"" + X + "|" + Y + "\"";
        }

        public void DeserializeFromJson(string data)
        {
            // Gets the quoted text, strips the quotes and splits on |. Text with no | or with
            // non-numeric parts makes this throw.
            string[] parts = data.Trim('"').Split('|');
            X = int.Parse(parts[0]);
            Y = int.Parse(parts[1]);
        }
    }

    /// <summary>
    /// Plain public fields round-trip without attributes, and a null Position stays null.
    /// </summary>
    public class Marker
    {
        public string Name;
        public Point Position;
    }

    [Fact]
    public void DictionaryGoesThereAndBack()
    {
        var data = new Dictionary<string, object> { { "name", "slime" }, { "level", 3 }, { "speed", 1.5 }, { "alive", true } };

        var back = Json.DeserializeFromString<Dictionary<string, object>>(Json.SerializeToString(data));

        Assert.Equal("slime", back["name"]);
        // Whole numbers come back as long, not int.
        Assert.Equal(3L, back["level"]);
        Assert.Equal(1.5, back["speed"]);
        Assert.Equal(true, back["alive"]);
    }

    [Fact]
    public void MarkedPropertiesAloneAreWrittenUnderTheirAlias()
    {
        string text = Json.SerializeToString(new Receipt { Product = "coins", Price = 0.99, Secret = "x" });
        // Price is written under its alias cost, and Secret is left out.
        Assert.Equal("{\"Product\":\"coins\",\"cost\":0.99}", text);

        Receipt back = Json.DeserializeFromString<Receipt>("{\"Product\":\"gems\",\"cost\":2.5,\"Secret\":\"y\"}");
        Assert.Equal("gems", back.Product);
        Assert.Equal(2.5, back.Price);
        // A Secret in the input is ignored too.
        Assert.Null(back.Secret);
    }

    [Fact]
    public void CustomTypeWritesAndReadsItsOwnText()
    {
        Assert.Equal("\"3|4\"", Json.SerializeToString(new Point { X = 3, Y = 4 }));

        var back = Json.DeserializeFromString<List<Point>>("[\"5|6\"]");
        Assert.Equal(6, back[0].Y);

        var markers = Json.DeserializeFromString<List<Marker>>(Json.SerializeToString(new List<Marker> {
            new Marker { Name = "none" }, new Marker { Name = "set", Position = new Point { X = 7, Y = 8 } } }));
        Assert.Null(markers[0].Position);
        Assert.Equal("set", markers[1].Name);
        Assert.Equal(8, markers[1].Position.Y);
    }
}
