/*
 * Checks the USS request and reply handling of the G120XA and V20 upload classes without a drive.
 * It covers the frames built by gen_cmd, the values decoded by resolve_resp, and the codes
 * returned for error and short replies. Every expected frame and reply is a literal hex string, so
 * any change to frame layout or decoding shows up as a mismatch.
 */
using System;
using Xunit;
using G = G120XA_Parameter_Upload_en;
using V = V20_Parameter_Upload_cn;

// The USS rules of the upload classes that need no drive: request frames, reply decoding, error replies.
public class UssRulesTests
{
    /// <summary>
    /// Builds the request first because gen_cmd fills cmd_parts. The reply is then put on the first
    /// part, and resolve_resp returns a code and sets value; both are joined as "code:value", so a
    /// null value leaves nothing after the colon.
    /// </summary>
    static string Decode(G.CmdObject o, string reply)
    {
        o.gen_cmd(0);
        var part = o.cmd_parts[0];
        part.resp = reply;
        string value = null;
        return o.resolve_resp(part, ref value) + ":" + value;
    }

    static string Decode(V.CmdObject o, string reply)
    {
        o.gen_cmd(0);
        var part = o.cmd_parts[0];
        part.resp = reply;
        string value = null;
        return o.resolve_resp(part, ref value) + ":" + value;
    }

    [Fact]
    public void RequestFramesCarryLengthPageAndBcc()
    {
        Assert.Equal("021002100A0000000004000000000000000E", new G.CmdObject("p10", "", "U16", "", "ALL").gen_cmd(0));
        Assert.Equal("021202143A000000000000040000000000000038", new G.CmdObject("p1082", "", "FLOAT", "", "ALL").gen_cmd(0));
        Assert.Equal("021002100A8005", new G.CmdObject("p2010", "", "U16", "", "ALL").gen_cmd(5).Substring(0, 14));
        Assert.Equal("020C00100A000000000400000010", new V.CmdObject("p10", "", "U16", "").gen_cmd(0));
        // The input is the first assertion's frame without its last byte, so GetBCCXorCode must
        // return that frame with its check byte appended.
        Assert.Equal("021002100A0000000004000000000000000E", new G.G120XA_Upload_en().GetBCCXorCode("021002100A000000000400000000000000"));
        // Assert.Throws requires exactly System.Exception, not a subclass, from gen_cmd for this
        // parameter number.
        Assert.Throws<Exception>(() => new V.CmdObject("p40000", "", "U16", "").gen_cmd(0));
    }

    [Fact]
    public void ValueRepliesAreDecodedByDataType()
    {
        Assert.Equal("0:1", Decode(new G.CmdObject("p1082", "", "FLOAT", "", "ALL"), "021202243A00003F80000004000000000000"));
        Assert.Equal("0:-100", Decode(new G.CmdObject("p1082", "", "I16", "", "ALL"), "021002143A0000FF9C04000000000000"));
        Assert.Equal("0:10", Decode(new G.CmdObject("p1082", "", "U32", "", "ALL"), "021202243A00000000000A04000000000000"));
        // With the same U32 type, a description starting "CI:" turns the value into a parameter
        // reference and "BO:" into hex text, so the second constructor argument steers decoding.
        Assert.Equal("0:r722[3]", Decode(new G.CmdObject("p1082", "CI: source", "U32", "", "ALL"), "021202243A000002D2FC0304000000000000"));
        Assert.Equal("0:000FHex", Decode(new V.CmdObject("p1082", "BO: status", "U16", ""), "020C00143A0000000F04000000"));
        Assert.Equal("0:1", Decode(new V.CmdObject("p1082", "", "FLOAT", ""), "020E00243A00003F80000004000000"));
    }

    [Fact]
    public void ErrorRepliesGiveTheirNumber()
    {
        Assert.Equal("1:", Decode(new G.CmdObject("p1082", "", "U16", "", "ALL"), "021002743A0000000004000000000000"));
        Assert.Equal("2:", Decode(new G.CmdObject("p1082", "", "U16", "", "ALL"), "021002743A0000000304000000000000"));
        Assert.Equal("3:", Decode(new G.CmdObject("p1082", "", "U16", "", "ALL"), "021002743A0000000404000000000000"));
        Assert.Equal("4:", Decode(new G.CmdObject("p1082", "", "U16", "", "ALL"), "021002743B0000000004000000000000"));
        Assert.Equal("1:", Decode(new V.CmdObject("p1082", "", "U16", ""), "020C00743A0000000004000000"));
        // This reply, far shorter than the others, gives -1 and no value.
        Assert.Equal("-1:", Decode(new V.CmdObject("p1082", "", "U32", ""), "020C0024"));
    }
}
