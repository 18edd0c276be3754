/*
 * Checks the byte form of ZENNETOPacket, how packets are merged, and the parameter sizes in
 * ParamSize. The helpers build packets with timestamp 42 and no global modifications or orders, so
 * each test adds only what it checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZENNETO.Models;
using ZENNETO.Params;
using ZENNETO.Utils;

public class PacketTests
{
    /// <summary>
    /// Builds a TEXTMESH modification with one TM_TEXT parameter encoded by ByteUtils.encodeString.
    /// </summary>
    private static ObjectModification textMesh(int id, string text)
    {
        ObjectModification modification = new ObjectModification(UpdateObject.TEXTMESH, id);
        modification.addParamUpdate(UpdateParam.TM_TEXT, ByteUtils.encodeString(text));
        return modification;
    }

    private static ZENNETOPacket packet(int number, params ObjectModification[] modifications)
    {
        return new ZENNETOPacket(number, 42, new List<ObjectModification>(modifications), new List<GlobalModification>(), new List<ZENNETO.Models.Order>());
    }

    [Fact]
    public void aPacketReadsBackWhatItWrites()
    {
        ObjectModification light = new ObjectModification(UpdateObject.LIGHT, 7);
        light.addParamUpdate(UpdateParam.LIGHT_COLOR, ByteUtils.color(new Color(1, 0, 0, 1)));
        light.addParamUpdate(UpdateParam.LIGHT_INTENSITY, ByteUtils.floatNumber(2));
        ZENNETOPacket original = packet(3, light, textMesh(8, "abc"));
        original.AddGlobalModification(new GlobalModification(UpdateGlobal.CHANGE_INTERPOLATION_TIME, ByteUtils.integer(80)));
        original.AddOrder(new ZENNETO.Models.Order(ZENNETO.Params.Order.RESTART_APP));

        // Reading the bytes back must give the same number, timestamp, modifications in order,
        // global value and order.
        ZENNETOPacket read = new ZENNETOPacket(original.toBytes());

        Assert.Equal(3, read.Number);
        Assert.Equal(42, read.TimeStamp);
        Assert.Equal(2, read.ObjectModifications.Count);
        List<UpdateParameter> parameters = read.ObjectModifications[0].getUpdateParameters();
        int index = 0;
        // byteToColor takes the read position by ref, and the position starts at 0 for this
        // payload.
        Assert.Equal(new Color(1, 0, 0, 1), ByteUtils.byteToColor(parameters[0].Payload, ref index));
        Assert.Equal(UpdateParam.LIGHT_INTENSITY, parameters[1].Type);
        Assert.Equal("abc", ByteUtils.byteToString(read.ObjectModifications[1].getUpdateParameters()[0].Payload));
        Assert.Equal(80, ByteUtils.byteToInteger(read.GlobalModifications[0].Payload));
        Assert.Equal(ZENNETO.Params.Order.RESTART_APP, read.Orders[0].Type);
        // A clone must write the same bytes as the packet it was made from.
        Assert.Equal(original.toBytes(), read.clone().toBytes());
    }

    [Fact]
    public void aCutPacketThrows()
    {
        byte[] bytes = packet(1, textMesh(8, "abc")).toBytes();
        // With four bytes cut from the end, the constructor must throw an ArgumentException or an
        // exception derived from it.
        Assert.ThrowsAny<ArgumentException>(() => new ZENNETOPacket(new List<byte>(bytes).GetRange(0, bytes.Length - 4).ToArray()));
    }

    [Fact]
    public void lessDropsWhatALaterPacketChangesAndMoreMergesIt()
    {
        ObjectModification position = new ObjectModification(UpdateObject.GAMEOBJECT, 1);
        position.addParamUpdate(UpdateParam.LOCAL_POSITION, ByteUtils.vector3(new Vector3(1, 2, 3)));
        ZENNETOPacket lost = packet(2, textMesh(8, "old"), position);
        lost.AddOrder(new ZENNETO.Models.Order(ZENNETO.Params.Order.RECALIBRATE_GYRO));
        ZENNETOPacket later = packet(3, textMesh(8, "new"));
        later.AddOrder(new ZENNETO.Models.Order(ZENNETO.Params.Order.RECALIBRATE_GYRO));

        // less removes from the lost packet the text of object 8 and the gyro order, which the
        // later packet also holds, and keeps the position, which the later packet lacks.
        lost.less(later);
        Assert.Single(lost.ObjectModifications);
        Assert.Equal(UpdateObject.GAMEOBJECT, lost.ObjectModifications[0].TypeUpdate);
        Assert.Empty(lost.Orders);

        ZENNETOPacket first = packet(4, textMesh(8, "a"));
        // more keeps the first packet's number, takes the later text for object 8, adds the
        // position, and leaves first unchanged, as the assertions below show.
        ZENNETOPacket merged = first.more(packet(5, textMesh(8, "b"), position));
        Assert.Equal(4, merged.Number);
        Assert.Equal(2, merged.ObjectModifications.Count);
        Assert.Equal("b", ByteUtils.byteToString(merged.ObjectModifications[0].getUpdateParameters()[0].Payload));
        Assert.Single(first.ObjectModifications);
        Assert.Equal("a", ByteUtils.byteToString(first.ObjectModifications[0].getUpdateParameters()[0].Payload));
    }

    [Fact]
    public void paramSizesMatchWhatTheUpdatersRead()
    {
        // A color takes 16 bytes, four floats of 4 bytes each.
        Assert.Equal(16, ParamSize.getParamSize(UpdateParam.LIGHT_COLOR));
        Assert.Equal(4, ParamSize.getParamSize(UpdateParam.TM_TABSIZE));
        Assert.Equal(4, ParamSize.getParamSize(UpdateParam.UITEXT_LINESPACING));
        Assert.Equal(1, ParamSize.getParamSize(UpdateParam.ACTIVE_GO));
        Assert.Equal(44, ParamSize.getParamSize(UpdateParam.ID_PARENT_GO));
        Assert.Equal(8, ParamSize.getParamSize(UpdateParam.VIDEOPLAYER_TIME));
        Assert.Equal(4, ParamSize.getGlobalSize(UpdateGlobal.CHANGE_INTERPOLATION_TIME));
        // An order with no payload has a size of 0.
        Assert.Equal(0, ParamSize.getOrderSize(ZENNETO.Params.Order.RECALIBRATE_GYRO));
        Assert.Throws<Exception>(() => ParamSize.getParamSize(UpdateParam.MESH_RENDERER_ID));
        byte[] text = ByteUtils.encodeString("été");
        // The text's size is taken from its encoded bytes starting at position 0, and it must
        // equal their whole length.
        Assert.Equal(text.Length, ParamSize.getVariableParamSize(UpdateParam.UITEXT_TEXT, text, 0));
    }
}
