/*
 * Pins down the MTools behaviour that the settings, manifest, server replies and data files depend
 * on, one test per area: JSON parsing, the ordered dictionary, the binary encoding and the date
 * parsing and server clock of MTime. The constructor resets the game before each test, so the
 * MTime clock set in one test does not carry into the next. The binary test writes a temporary
 * file, compares its bytes with a sequence built by Concat, then reads it back with MBinaryReader.
 */
using System;
using System.IO;
using System.Text;
using MTools;
using Xunit;

// The MTools rules the data jobs rest on: JSON (settings, manifest, server replies), the ordered
// dictionary, the binary encoding of the data files, and the date format of the props table.
public class MToolsTests
{
	public MToolsTests()
	{
		TestSetup.ResetGame();
	}

	[Fact]
	public void JsonKeepsNestingOrderEscapesAndNumbers()
	{
		// Key "b" appears twice, so the seven distinct keys are b, a, neg, frac, exp, time and
		// text. The large integer checks that values beyond int range survive both as a ulong and
		// as text.
		string text = "{ \"b\": {\"list\": [1, {\"x\": \"y\"}, [], null, true]}, \"a\": \"q\\\"\\\\\\/\\n\\t\\u00e9\\ud83d\\ude00\",\n"
			+ " \"neg\": -12, \"frac\": 0.5, \"exp\": 2.5e3, \"time\": 1368000000123, \"text\": \"7\", \"b\": {\"list\": [2]} }";
		MDictionary root = new MJson(text, false).GetDictionary();

		Assert.Equal(7, root.count());
		Assert.Equal("b", (string)root.allKeys().objectAtIndex(0));
		Assert.Equal("a", (string)root.allKeys().objectAtIndex(1));
		// a repeated key keeps its first place and takes the last value
		MArray list = (MArray)((MDictionary)root.objectWithKey("b")).objectWithKey("list");
		Assert.Equal(1, list.count());
		Assert.Equal(2, ((MObject)list.objectAtIndex(0)).valueAsInt());

		Assert.Equal("q\"\\/\n\t\u00e9\U0001F600", ((MObject)root.objectWithKey("a")).valueAsString());
		Assert.Equal(-12, ((MObject)root.objectWithKey("neg")).valueAsInt());
		Assert.Equal(0.5f, ((MObject)root.objectWithKey("frac")).valueAsFloat());
		Assert.Equal(2500, ((MObject)root.objectWithKey("exp")).valueAsInt());
		Assert.Equal(1368000000123UL, ((MObject)root.objectWithKey("time")).valueAsULong());
		Assert.Equal("1368000000123", ((MObject)root.objectWithKey("time")).valueAsString());
		Assert.Equal(7, ((MObject)root.objectWithKey("text")).valueAsInt());

		// This array is parsed on its own because the repeated "b" in the first text replaced the
		// original list.
		MDictionary nested = new MJson("{\"v\":[1,{\"x\":\"y\"},[],null,true]}", false).GetDictionary();
		MArray v = (MArray)nested.objectWithKey("v");
		Assert.Equal(5, v.count());
		Assert.Equal("y", ((MObject)((MDictionary)v.objectAtIndex(1)).objectWithKey("x")).valueAsString());
		Assert.Equal(0, ((MArray)v.objectAtIndex(2)).count());
		// A JSON null comes back as a null element, and true reads as the int 1.
		Assert.Null(v.objectAtIndex(3));
		Assert.Equal(1, ((MObject)v.objectAtIndex(4)).valueAsInt());
	}

	[Fact]
	public void JsonGivesNoDictionaryForOtherRootsOrBrokenText()
	{
		// Every text fails for a different reason: a non-object root, empty input, an unclosed
		// object, trailing text, single quotes, a leading zero, an unknown escape, or HTML.
		string[] texts = { "[1,2]", "\"text\"", "12", "", "{\"a\":1", "{\"a\":1} x", "{'a':1}", "{\"a\":01}", "{\"a\":\"\\x\"}", "<html>404</html>" };
		for (int i = 0; i < texts.Length; i++)
		{
			Assert.Null(new MJson(texts[i], false).GetDictionary());
		}
		Assert.Equal(0, new MJson(" {} ", false).GetDictionary().count());
	}

	[Fact]
	public void DictionaryKeepsInsertionOrderAndReplacesInPlace()
	{
		// The first argument is the value and the second is the key. Initial capacity 2 is
		// exceeded, so growth is covered too. Re-adding key b and setting key a replace the values
		// at their old indices, so the keys end as a, b, c, d and the count is 4.
		MDictionary dict = new MDictionary(2);
		dict.addValue("one", "a");
		dict.addValue("two", "b");
		dict.addValue("three", "c");
		dict.addValue("TWO", "b");
		dict.setValue("ONE", "a");
		dict.setValue("four", "d");

		Assert.Equal(4, dict.count());
		Assert.Equal(1, dict.indexOfObjectWithKey("b"));
		Assert.Equal("TWO", dict.objectAtIndex(1));
		Assert.Equal("ONE", dict.objectWithKey("a"));
		Assert.Equal("four", dict.allValues().objectAtIndex(3));
		Assert.Null(dict.objectWithKey("missing"));
		Assert.Null(dict.objectWithKey(null));
		Assert.Equal(-1, dict.indexOfObjectWithKey("missing"));

		// Removing index 0 shifts the later entries down by one.
		dict.removeObjectWithKey("a");
		Assert.Equal(0, dict.indexOfObjectWithKey("b"));
		Assert.Equal("c", dict.allKeys().objectAtIndex(1));

		// StateMachine: the index of the last add is count() - 1, also without the key check
		dict.addValue_unsafe("five", "e");
		Assert.Equal(dict.count() - 1, dict.indexOfObjectWithKey("e"));

		// PropDatabase's table form: keys are columns, values are rows
		MArray rows = new MArray();
		// One row of two empty cells. Assert.Same shows that the table keeps this array itself as
		// its values.
		rows.addObject(new MObject[2]);
		MDictionary table = new MDictionary(new string[] { "Name", "Color", "Date" }, rows);
		Assert.Equal(2, table.indexOfObjectWithKey("Date"));
		Assert.Same(rows, table.allValues());
	}

	[Fact]
	public void BinaryFilesUseTheAgreedEncodingForEveryFieldType()
	{
		string path = Path.Combine(Path.GetTempPath(), "m-binary-" + Guid.NewGuid().ToString("N") + ".bytes");
		string longText = new string('x', 130) + "\u00e9";
		MBinaryWriter writer = new MBinaryWriter(path);
		Assert.True(writer.isOpen());
		writer.Write((byte)0xAB);
		writer.Write((ushort)0x0102);
		writer.Write(0x01020304);
		writer.Write(0x0102030405060708L);
		writer.Write(1.5f);
		writer.Write("h\u00e9");
		writer.Write(longText);
		writer.WriteCharArrayAsString("Hilt");
		writer.WriteRawString("{}");
		writer.Close();

		byte[] bytes = File.ReadAllBytes(path);
		byte[] expected = Concat(
			new byte[] { 0xAB, 0x02, 0x01, 0x04, 0x03, 0x02, 0x01, 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 },
			new byte[] { 0x00, 0x00, 0xC0, 0x3F },
			new byte[] { 3, (byte)'h', 0xC3, 0xA9 },
			new byte[] { 0x84, 0x01 }, Encoding.UTF8.GetBytes(longText),
			new byte[] { 4, 0, 0, 0, (byte)'H', (byte)'i', (byte)'l', (byte)'t' },
			new byte[] { (byte)'{', (byte)'}' });
		Assert.Equal(expected, bytes);

		MBinaryReader reader = new MBinaryReader(path);
		Assert.True(reader.IsOpen());
		Assert.Equal(expected.Length, reader.FileLengthLong());
		Assert.Equal(0xAB, reader.ReadByte());
		Assert.Equal(0x0102, reader.ReadUShort());
		Assert.Equal(0x01020304, reader.ReadInt());
		Assert.Equal(0x0102030405060708L, reader.ReadLong());
		Assert.Equal(1.5f, reader.ReadSingle());
		Assert.Equal("h\u00e9", reader.ReadString());
		Assert.Equal(longText, reader.ReadString());
		Assert.Equal("Hilt", reader.ReadCharArrayAsString());
		reader.Close();
		File.Delete(path);

		// Once the file is deleted the reader cannot open it, and the writer cannot create a file
		// in a folder that does not exist.
		Assert.False(new MBinaryReader(path).IsOpen());
		Assert.False(new MBinaryWriter(Path.Combine(path, "no-folder", "x.bytes")).isOpen());
	}

	[Fact]
	public void TimeReadsTheTableDateFormatAndFollowsTheServerClock()
	{
		Assert.Equal(1366675200L, MTime.ParseForServerTime("2013-04-23"));
		Assert.Equal(1366675200L, MTime.TimeSinceEpoch("2013-04-23"));
		// Empty text or text that is not a date parses to 0.
		Assert.Equal(0L, MTime.ParseForServerTime(""));
		Assert.Equal(0L, MTime.ParseForServerTime("184137"));

		// A fixed server time overrides the constant timestamp until LoadCurrentTime resets it to
		// the device clock, with 2 s of slack allowed.
		MTime.SetCurrentTime(2000000000UL);
		Assert.Equal(2000000000L, MTime.ConstantTimeStamp());
		MTime.LoadCurrentTime();
		Assert.InRange(MTime.ConstantTimeStamp() - MTime.CurrentTimeSinceEpoch(), -2L, 2L);
	}

	static byte[] Concat(params byte[][] parts)
	{
		MemoryStream stream = new MemoryStream();
		for (int i = 0; i < parts.Length; i++)
		{
			stream.Write(parts[i], 0, parts[i].Length);
		}
		return stream.ToArray();
	}
}
