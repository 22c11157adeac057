/*
 * Message contracts for protobuf-net: each class maps its properties to numbered protobuf fields,
 * and the tag numbers, not the C# names or Name strings, identify fields on the wire. Required
 * members are written even when they hold default values. Optional members pair a nullable backing
 * field with a Specified flag and a ShouldSerialize method that decide whether they are written.
 * Repeated members are get-only lists that deserialization fills in place. Every class keeps an
 * extension object so fields it does not recognise survive a read followed by a write.
 */
using EatGameMsg;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EatGameMsg
{
	#region MsgDelBuff
	/// <summary>
	/// Carries three required fields, so a serialized instance contains tags 1 to 3 even when they
	/// hold 0 or false.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MsgDelBuff")]
	public  class MsgDelBuff : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// Backing field; protobuf-net reads and writes it through the public property marked with
		/// ProtoMember.
		/// </summary>
		private int _nRoleID;
		/// <summary>
		/// Tag 1, encoded as a varint: nRoleID = 300 becomes key byte 0x08 followed by 0xAC 0x02,
		/// and any negative value is sign-extended to ten bytes.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="nRoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int nRoleID
		{
			get { return _nRoleID; }
			set { _nRoleID = value; }
		}

		private int _nBuffId;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name="nBuffId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int nBuffId
		{
			get { return _nBuffId; }
			set { _nBuffId = value; }
		}

		private bool _bRoleIsPlayer;
		/// <summary>
		/// With DataFormat.Default a bool goes out as a varint 0 or 1 under tag 3.
		/// </summary>
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name="bRoleIsPlayer", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool bRoleIsPlayer
		{
			get { return _bRoleIsPlayer; }
			set { _bRoleIsPlayer = value; }
		}

		/// <summary>
		/// Holds fields read from the wire that have no matching member, so they are written back
		/// when the message is serialized again.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;
		/// <summary>
		/// Explicit interface member used by protobuf-net; Extensible.GetExtensionObject creates
		/// the extension through the ref field only when createIfMissing is true.
		/// </summary>
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}

	#endregion
	#region MsgPing
	/// <summary>
	/// Two required fields: an int under tag 1 and a float under tag 2.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "MsgPing")]
	public class MsgPing : global::ProtoBuf.IExtensible
	{
		private int _nId;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "nId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int nId
		{
			get { return _nId; }
			set { _nId = value; }
		}

		private float _fTime;
		/// <summary>
		/// FixedSize stores the float as four little-endian bytes after key 0x15 (tag 2, wire type
		/// 5), so its size never varies with the value.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "fTime", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
		public float fTime
		{
			get { return _fTime; }
			set { _fTime = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region MsgServerPing
	/// <summary>
	/// Holds a single required float under tag 1, written in fixed 32-bit form.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "MsgServerPing")]
	public class MsgServerPing : global::ProtoBuf.IExtensible
	{
		private float _fFlag;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "fFlag", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
		public float fFlag
		{
			get { return _fFlag; }
			set { _fFlag = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region MsgMotionState
	/// <summary>
	/// Five required fields; the two floats use fixed 32-bit encoding and the int fields use
	/// varints.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "MsgMotionState")]
	public class MsgMotionState : global::ProtoBuf.IExtensible
	{
		private int _m_nRoleId;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "m_nRoleId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int m_nRoleId
		{
			get { return _m_nRoleId; }
			set { _m_nRoleId = value; }
		}

		private int _state;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "state", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int state
		{
			get { return _state; }
			set { _state = value; }
		}

		private string _actionName;
		/// <summary>
		/// A string is written as tag 3 with wire type 2: key byte 0x1A, a varint byte length, then
		/// the UTF-8 bytes, so "run" takes one key byte, one length byte and three data bytes.
		/// </summary>
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = "actionName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string actionName
		{
			get { return _actionName; }
			set { _actionName = value; }
		}

		private float _fActionTime;
		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = "fActionTime", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
		public float fActionTime
		{
			get { return _fActionTime; }
			set { _fActionTime = value; }
		}

		private float _fActionSpeed;
		[global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = "fActionSpeed", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
		public float fActionSpeed
		{
			get { return _fActionSpeed; }
			set { _fActionSpeed = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region BarrageMsg
	/// <summary>
	/// Two optional strings with Specified flags and one required long; an unset string reads back
	/// as an empty string but is not written.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "BarrageMsg")]
	public class BarrageMsg : global::ProtoBuf.IExtensible
	{
		private string _strMsg;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "strMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string strMsg
		{
			// Returns "" while the backing field is null, so callers never see null even when the
			// field was absent from the received data.
			get { return _strMsg ?? ""; }
			set { _strMsg = value; }
		}
		/// <summary>
		/// True only when the backing field is non-null; the attributes hide it from XML
		/// serialization and from property grids.
		/// </summary>
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool strMsgSpecified
		{
			get { return _strMsg != null; }
			// The assignment runs only when the flag actually changes: setting true on a null
			// field stores strMsg, which is "", so an empty string is then written; setting false
			// stores null; setting the current state does nothing.
			set { if (value == (_strMsg == null)) _strMsg = value ? this.strMsg : (string)null; }
		}
		/// <summary>
		/// protobuf-net looks up ShouldSerialize methods by name to decide whether to write the
		/// member, so strMsg is omitted while unset.
		/// </summary>
		private bool ShouldSerializestrMsg() { return strMsgSpecified; }
		/// <summary>
		/// Follows the System.ComponentModel Reset naming pattern and returns the field to the
		/// unset state.
		/// </summary>
		private void ResetstrMsg() { strMsgSpecified = false; }
        /// <summary>
        /// Same optional pattern as strMsg, under tag 2.
        /// </summary>
        private string _quickMsg;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "quickMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string quickMsg
        {
            get { return _quickMsg ?? ""; }
            set { _quickMsg = value; }
        }
        [global::System.Xml.Serialization.XmlIgnore]
        [global::System.ComponentModel.Browsable(false)]
        public bool quickMsgSpecified
        {
            get { return _quickMsg != null; }
            set { if (value == (_quickMsg == null)) _quickMsg = value ? this.quickMsg : (string)null; }
        }
        private bool ShouldSerializequickMsg() { return quickMsgSpecified; }
        private void ResetquickMsg() { quickMsgSpecified = false; }
        /// <summary>
        /// Required tag 3, so a value of 0 is still written.
        /// </summary>
        private long _playerGUID;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = "playerGUID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long playerGUID
		{
			get { return _playerGUID; }
			set { _playerGUID = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region GetRandMsg
	/// <summary>
	/// Contains only a repeated string field under tag 1.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "GetRandMsg")]
	public class GetRandMsg : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// The list is readonly and has no setter, so deserialization appends to it; each string
		/// goes out as its own tag-1 entry, and an empty list writes nothing.
		/// </summary>
		private readonly global::System.Collections.Generic.List<string> _randMsg = new global::System.Collections.Generic.List<string>();
		[global::ProtoBuf.ProtoMember(1, Name = "randMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<string> randMsg
		{
			get { return _randMsg; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region RankData
	/// <summary>
	/// One ranking entry with four required fields followed by two optional ones; MsgRankList
	/// carries it both in its list and as a single nested value.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "RankData")]
	public class RankData : global::ProtoBuf.IExtensible
	{
		private long _playerGUID;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "playerGUID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long playerGUID
		{
			get { return _playerGUID; }
			set { _playerGUID = value; }
		}

		private int _rankScore;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "rankScore", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int rankScore
		{
			get { return _rankScore; }
			set { _rankScore = value; }
		}

		private int _rank;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = "rank", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int rank
		{
			get { return _rank; }
			set { _rank = value; }
		}

		private string _playerName;
		/// <summary>
		/// Required string; unlike the optional strings, its getter can return null.
		/// </summary>
		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = "playerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string playerName
		{
			get { return _playerName; }
			set { _playerName = value; }
		}

		private string _rewards;
        /// <summary>
        /// Optional, using the same null-backed string and Specified pattern as BarrageMsg.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = "rewards", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string rewards
		{
			get { return _rewards ?? ""; }
			set { _rewards = value; }
		}
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool rewardsSpecified
		{
			get { return _rewards != null; }
			set { if (value == (_rewards == null)) _rewards = value ? this.rewards : (string)null; }
		}
		private bool ShouldSerializerewards() { return rewardsSpecified; }
		private void Resetrewards() { rewardsSpecified = false; }
		/// <summary>
		/// The nullable backing lets an explicit 0 differ from unset: assigning addStarAmount = 0
		/// makes _addStarAmount non-null, so addStarAmountSpecified is true and tag 6 is written
		/// with value 0, while a fresh instance writes nothing and still reads as 0.
		/// </summary>
		private int? _addStarAmount;
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = "addStarAmount", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int addStarAmount
		{
			get { return _addStarAmount ?? default(int); }
			set { _addStarAmount = value; }
		}
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool addStarAmountSpecified
		{
			get { return _addStarAmount != null; }
			// Turning the flag on stores the getter's current value, which is 0 when unset;
			// turning it off clears the field to null.
			set { if (value == (_addStarAmount == null)) _addStarAmount = value ? this.addStarAmount : (int?)null; }
		}
		private bool ShouldSerializeaddStarAmount() { return addStarAmountSpecified; }
		private void ResetaddStarAmount() { addStarAmountSpecified = false; }

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region MsgRankList
	/// <summary>
	/// An optional long, a repeated RankData list and an optional single RankData.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "MsgRankList")]
	public class MsgRankList : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// Optional long backed by long?; when unset the getter returns 0 and nothing is written.
		/// </summary>
		private long? _playerGUID;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "playerGUID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long playerGUID
		{
			get { return _playerGUID ?? default(long); }
			set { _playerGUID = value; }
		}
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool playerGUIDSpecified
		{
			get { return _playerGUID != null; }
			set { if (value == (_playerGUID == null)) _playerGUID = value ? this.playerGUID : (long?)null; }
		}
		private bool ShouldSerializeplayerGUID() { return playerGUIDSpecified; }
		private void ResetplayerGUID() { playerGUIDSpecified = false; }

		/// <summary>
		/// Each RankData is written as a length-prefixed nested message under tag 2;
		/// deserialization appends to this existing list.
		/// </summary>
		private readonly global::System.Collections.Generic.List<RankData> _rankList = new global::System.Collections.Generic.List<RankData>();
		[global::ProtoBuf.ProtoMember(2, Name = "rankList", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<RankData> rankList
		{
			get { return _rankList; }
		}

		private RankData _selfRankData;
        /// <summary>
        /// Nested message written only when non-null; DefaultValue(null) marks null as the default
        /// for component-model consumers.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = "selfRankData", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(null)]
		public RankData selfRankData
		{
			get { return _selfRankData; }
			set { _selfRankData = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region MsgEditName
	/// <summary>
	/// Two required fields and an optional bool.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "MsgEditName")]
	public class MsgEditName : global::ProtoBuf.IExtensible
	{
		private long _playerGUID;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "playerGUID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long playerGUID
		{
			get { return _playerGUID; }
			set { _playerGUID = value; }
		}

		private string _playerName;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "playerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string playerName
		{
			get { return _playerName; }
			set { _playerName = value; }
		}

		/// <summary>
		/// The bool? backing lets false differ from absent; errorSpecified and ShouldSerializeerror
		/// work as in BarrageMsg.
		/// </summary>
		private bool? _error;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = "error", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool error
		{
			get { return _error ?? default(bool); }
			set { _error = value; }
		}
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool errorSpecified
		{
			get { return _error != null; }
			set { if (value == (_error == null)) _error = value ? this.error : (bool?)null; }
		}
		private bool ShouldSerializeerror() { return errorSpecified; }
		private void Reseterror() { errorSpecified = false; }

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region PlayerRankInfo
	/// <summary>
	/// Six fields with RoleID as the only optional one; the remaining ints and the name are
	/// required.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="PlayerRankInfo")]
	public class PlayerRankInfo : global::ProtoBuf.IExtensible
	{

		private long _PlayerGUID;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="PlayerGUID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long PlayerGUID
		{
			get { return _PlayerGUID; }
			set { _PlayerGUID = value; }
		}

		private int _RankScore;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name="RankScore", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int RankScore
		{
			get { return _RankScore; }
			set { _RankScore = value; }
		}

		private string _PlayerName;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name="PlayerName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string PlayerName
		{
			get { return _PlayerName; }
			set { _PlayerName = value; }
		}

		private int _MaxWeight;
		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name="MaxWeight", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int MaxWeight
		{
			get { return _MaxWeight; }
			set { _MaxWeight = value; }
		}

		private int? _RoleID;
        /// <summary>
        /// Optional int under tag 5 with int? backing; unset reads as 0 and is not written, so a
        /// reader must check RoleIDSpecified to tell a real 0 apart.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired=false, Name="RoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int RoleID
		{
			get { return _RoleID ?? default(int); }
			set { _RoleID = value; }
		}
		[global::System.Xml.Serialization.XmlIgnore]
		[global::System.ComponentModel.Browsable(false)]
		public bool RoleIDSpecified
		{
			get { return _RoleID != null; }
			set { if (value == (_RoleID == null)) _RoleID = value ? this.RoleID : (int?)null; }
		}
		private bool ShouldSerializeRoleID() { return RoleIDSpecified; }
		private void ResetRoleID() { RoleIDSpecified = false; }

		/// <summary>
		/// Required tag 6, written even when the optional RoleID under tag 5 is absent.
		/// </summary>
		private int _CurWeight;
		[global::ProtoBuf.ProtoMember(6, IsRequired = true, Name="CurWeight", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int CurWeight
		{
			get { return _CurWeight; }
			set { _CurWeight = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
	#endregion
	#region MsgB2WAddPlayerRankList
	/// <summary>
	/// Wraps one repeated PlayerRankInfo field under tag 1; an empty list serializes to zero bytes.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MsgB2WAddPlayerRankList")]
	public  class MsgB2WAddPlayerRankList : global::ProtoBuf.IExtensible
	{
		private readonly global::System.Collections.Generic.List<PlayerRankInfo> _playerRankInfo = new global::System.Collections.Generic.List<PlayerRankInfo>();
		[global::ProtoBuf.ProtoMember(1, Name="playerRankInfo", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<PlayerRankInfo> playerRankInfo
		{
			get { return _playerRankInfo; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}

	#endregion
	#region MsgWeightAddup
	/// <summary>
	/// Three required fields, a long and two ints, all varint-encoded.
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MsgWeightAddup")]
	public class MsgWeightAddup : global::ProtoBuf.IExtensible
	{

		private long _playerGUID;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="playerGUID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public long playerGUID
		{
			get { return _playerGUID; }
			set { _playerGUID = value; }
		}

		private int _weightAddup;
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name="weightAddup", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int weightAddup
		{
			get { return _weightAddup; }
			set { _weightAddup = value; }
		}

		private int _maxWeight;
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name="maxWeight", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int maxWeight
		{
			get { return _maxWeight; }
			set { _maxWeight = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}

	#endregion

	#region Msg_CToS_GM
	/// <summary>
	/// Single required string, written after key byte 0x0A (tag 1, length-delimited).
	/// </summary>
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name = "Msg_CToS_GM")]
	public class Msg_CToS_GM : global::ProtoBuf.IExtensible
	{

		private string _strGMMsg;
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "strGMMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string strGMMsg
		{
			get { return _strGMMsg; }
			set { _strGMMsg = value; }
		}

		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
    #endregion
}
