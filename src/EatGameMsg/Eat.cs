/*
 * Defines the protobuf-net message contracts the game sends between peers. They cover a shared 3D
 * vector, envelopes that carry a command number and an optional byte payload to all players or to
 * one role, and messages for identity, prefab creation, role state, grid movement, shooting,
 * bullet removal, damage, role choice, game start, result, round time and buffs. Each class only
 * holds private fields behind get/set properties. The ProtoMember tag numbers and DataFormat
 * settings alone decide the bytes on the wire, so both ends must agree on them. Every class also
 * keeps an extension object, so fields it doesn't declare are kept when a message is read.
 */
namespace EatGameMsg {

  /// <summary>
  /// A vector of three floats, each marked FixedSize, so each is written as a 4-byte fixed32 value
  /// rather than a varint. Each field is a 1-byte key plus 4 data bytes, so a vector always costs
  /// 15 bytes inside its parent.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgVector3")]
  public class MsgVector3 : global::ProtoBuf.IExtensible
  {
    private float _x;
    private float _y;
    private float _z;
    /// <summary>
    /// IsRequired makes protobuf-net write x even when it is 0, so a zero vector still takes its
    /// full 15 bytes.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"x", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float x
    {
      get { return _x; }
      set { _x = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"y", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float y
    {
      get { return _y; }
      set { _y = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"z", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float z
    {
      get { return _z; }
      set { _z = value; }
    }
    /// <summary>
    /// Holds fields read from the wire whose tags this class doesn't declare.
    /// Extensible.GetExtensionObject creates it only when createIfMissing is true, and it is
    /// written back on serialization, so unknown data survives a round trip; every class below does
    /// the same.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// An envelope with a command number and an optional raw payload. MsgSendToOnePlayer puts
  /// nCommand at tag 2 and extraMsg at tag 3 instead of 1 and 2, so the two messages cannot be
  /// decoded as each other.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgSendToAllPlayer")]
  public class MsgSendToAllPlayer : global::ProtoBuf.IExtensible
  {
    private int _nCommand;
    /// <summary>
    /// Starting as null is what marks the optional payload as absent until something assigns it.
    /// </summary>
    private byte[] _extraMsg = null;
    /// <summary>
    /// TwosComplement writes nCommand as a plain varint: small non-negative values take one or two
    /// bytes, but any negative value takes ten.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nCommand", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nCommand
    {
      get { return _nCommand; }
      set { _nCommand = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"extraMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public byte[] extraMsg
    {
      get { return _extraMsg; }
      set { _extraMsg = value; }
    }
    /// <summary>
    /// Follows protobuf-net's Specified pattern. The getter is true only when the array is
    /// non-null, so an empty array still counts as present and is written as a zero-length field,
    /// while null leaves tag 2 out entirely.
    /// </summary>
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool extraMsgSpecified
    {
      get { return (_extraMsg != null) && (extraMsg != null); }
      set
      {
        // Acts only when the requested state differs from the current one; setting false on a
        // present payload replaces it with null, which drops it from the next serialization.
        if(value == (_extraMsg == null)) {
          _extraMsg = value ? this.extraMsg : null;
        }
      }
    }
    /// <summary>
    /// protobuf-net calls ShouldSerializeextraMsg to decide whether to write tag 2 and
    /// ResetextraMsg to clear it. Both go through extraMsgSpecified, so presence depends only on
    /// whether the array is null.
    /// </summary>
    private bool ShouldSerializeextraMsg() { return extraMsgSpecified; }
    private void ResetextraMsg() { extraMsgSpecified = false; }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// The same envelope as MsgSendToAllPlayer with a target role id added at tag 1; the extraMsg
  /// presence members work the same way, but for tag 3.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgSendToOnePlayer")]
  public class MsgSendToOnePlayer : global::ProtoBuf.IExtensible
  {
    private int _nRoleID;
    private int _nCommand;
    private byte[] _extraMsg = null;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nRoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nRoleID
    {
      get { return _nRoleID; }
      set { _nRoleID = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"nCommand", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nCommand
    {
      get { return _nCommand; }
      set { _nCommand = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"extraMsg", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public byte[] extraMsg
    {
      get { return _extraMsg; }
      set { _extraMsg = value; }
    }
    [global::System.Xml.Serialization.XmlIgnore]
    [global::System.ComponentModel.Browsable(false)]
    public bool extraMsgSpecified
    {
      get { return (_extraMsg != null) && (extraMsg != null); }
      set
      {
        if(value == (_extraMsg == null)) {
          _extraMsg = value ? this.extraMsg : null;
        }
      }
    }
    private bool ShouldSerializeextraMsg() { return extraMsgSpecified; }
    private void ResetextraMsg() { extraMsgSpecified = false; }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Pairs a role id with a name; both are required, so protobuf-net writes both on every
  /// serialization.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgPlayerId")]
  public class MsgPlayerId : global::ProtoBuf.IExtensible
  {
    /// <summary>
    /// RoleID is a 64-bit long here, while the role-id fields of the other messages are 32-bit int,
    /// so a value taken from this message must fit in int to be reused in them.
    /// </summary>
    private long _RoleID;
    private string _Name;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public long RoleID
    {
      get { return _RoleID; }
      set { _RoleID = value; }
    }
    /// <summary>
    /// With the Default format a string is written as a length-delimited UTF-8 field.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// A path string plus a position.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgCreatePrefab")]
  public class MsgCreatePrefab : global::ProtoBuf.IExtensible
  {
    private string _strPath;
    private MsgVector3 _pos;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"strPath", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string strPath
    {
      get { return _strPath; }
      set { _strPath = value; }
    }
    /// <summary>
    /// pos goes out as a nested, length-delimited sub-message: a 1-byte key, a length byte of 15,
    /// then the vector's 15 bytes, so 17 bytes in all.
    /// </summary>
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"pos", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public MsgVector3 pos
    {
      get { return _pos; }
      set { _pos = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Declares no fields, so an instance writes nothing of its own; anything received for it is kept
  /// only in the extension object.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgRolePosInfo")]
  public class MsgRolePosInfo : global::ProtoBuf.IExtensible
  {
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// A snapshot of one role's state: id, an extra horizontal move, HP, motion state, 2D position,
  /// 3D rotation, 2D input and a moving flag. The tag numbers skip values (1, 6–8, 11–12, 14–18,
  /// 21). The gaps are simply unused, and existing tags must keep their numbers, because peers
  /// decode by tag, not by field order or name.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgRoleInfo")]
  public class MsgRoleInfo : global::ProtoBuf.IExtensible
  {
    private int _nRoleID;
    private float _fExtraMoveX;
    private int _HP;
    private int _MotionState;
    private float _Pos_x;
    private float _Pos_y;
    private float _Rotate_x;
    private float _Rotate_y;
    private float _Rotate_z;
    private float _vInput_x;
    private float _vInput_y;
    private bool _bMoveNow;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nRoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nRoleID
    {
      get { return _nRoleID; }
      set { _nRoleID = value; }
    }
    /// <summary>
    /// Every float here is FixedSize, so each costs a key plus 4 bytes whatever its value. Keys for
    /// tags 16 and above take two bytes instead of one, so Rotate_z, vInput_x, vInput_y and
    /// bMoveNow each cost one byte more than the fields before them.
    /// </summary>
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"fExtraMoveX", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float fExtraMoveX
    {
      get { return _fExtraMoveX; }
      set { _fExtraMoveX = value; }
    }
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"HP", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int HP
    {
      get { return _HP; }
      set { _HP = value; }
    }
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"MotionState", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int MotionState
    {
      get { return _MotionState; }
      set { _MotionState = value; }
    }
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"Pos_x", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Pos_x
    {
      get { return _Pos_x; }
      set { _Pos_x = value; }
    }
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"Pos_y", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Pos_y
    {
      get { return _Pos_y; }
      set { _Pos_y = value; }
    }
    [global::ProtoBuf.ProtoMember(14, IsRequired = true, Name=@"Rotate_x", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Rotate_x
    {
      get { return _Rotate_x; }
      set { _Rotate_x = value; }
    }
    [global::ProtoBuf.ProtoMember(15, IsRequired = true, Name=@"Rotate_y", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Rotate_y
    {
      get { return _Rotate_y; }
      set { _Rotate_y = value; }
    }
    [global::ProtoBuf.ProtoMember(16, IsRequired = true, Name=@"Rotate_z", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Rotate_z
    {
      get { return _Rotate_z; }
      set { _Rotate_z = value; }
    }
    [global::ProtoBuf.ProtoMember(17, IsRequired = true, Name=@"vInput_x", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float vInput_x
    {
      get { return _vInput_x; }
      set { _vInput_x = value; }
    }
    [global::ProtoBuf.ProtoMember(18, IsRequired = true, Name=@"vInput_y", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float vInput_y
    {
      get { return _vInput_y; }
      set { _vInput_y = value; }
    }
    /// <summary>
    /// A bool in the Default format is written as a varint 0 or 1 behind a 2-byte key, because its
    /// tag is 21.
    /// </summary>
    [global::ProtoBuf.ProtoMember(21, IsRequired = true, Name=@"bMoveNow", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool bMoveNow
    {
      get { return _bMoveNow; }
      set { _bMoveNow = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Moves a role to a grid cell given as integers. As varints, small non-negative cells encode in
  /// one or two bytes each, but a negative coordinate takes ten.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgPlayerMove")]
  public class MsgPlayerMove : global::ProtoBuf.IExtensible
  {
    private int _RoleID;
    private int _CellX;
    private int _CellY;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int RoleID
    {
      get { return _RoleID; }
      set { _RoleID = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"CellX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int CellX
    {
      get { return _CellX; }
      set { _CellX = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"CellY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int CellY
    {
      get { return _CellY; }
      set { _CellY = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Describes one shot: who fired, with which template, skill and camp, from what position and
  /// angle, at what power and flip, toward which cell, under which bullet id and with which bullet
  /// prefab. All thirteen fields are required, so every shot message carries every one of them.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgShoot")]
  public class MsgShoot : global::ProtoBuf.IExtensible
  {
    private int _RoleID;
    private int _nTemplatetId;
    private float _Angle;
    private MsgVector3 _Pos;
    private int _BulletId;
    private int _SkillId;
    private int _Camp;
    private float _Power;
    private float _fPowerPercent;
    private bool _bFlip;
    private int _AttackCellX;
    private int _AttackCellY;
    private string _NewBulletPrefab;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int RoleID
    {
      get { return _RoleID; }
      set { _RoleID = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"nTemplatetId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nTemplatetId
    {
      get { return _nTemplatetId; }
      set { _nTemplatetId = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Angle", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Angle
    {
      get { return _Angle; }
      set { _Angle = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"Pos", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public MsgVector3 Pos
    {
      get { return _Pos; }
      set { _Pos = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"BulletId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int BulletId
    {
      get { return _BulletId; }
      set { _BulletId = value; }
    }
    [global::ProtoBuf.ProtoMember(6, IsRequired = true, Name=@"SkillId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int SkillId
    {
      get { return _SkillId; }
      set { _SkillId = value; }
    }
    [global::ProtoBuf.ProtoMember(7, IsRequired = true, Name=@"Camp", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int Camp
    {
      get { return _Camp; }
      set { _Camp = value; }
    }
    /// <summary>
    /// Power and fPowerPercent are separate fixed32 floats; the message carries both and derives
    /// neither from the other.
    /// </summary>
    [global::ProtoBuf.ProtoMember(8, IsRequired = true, Name=@"Power", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float Power
    {
      get { return _Power; }
      set { _Power = value; }
    }
    [global::ProtoBuf.ProtoMember(9, IsRequired = true, Name=@"fPowerPercent", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float fPowerPercent
    {
      get { return _fPowerPercent; }
      set { _fPowerPercent = value; }
    }
    [global::ProtoBuf.ProtoMember(10, IsRequired = true, Name=@"bFlip", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool bFlip
    {
      get { return _bFlip; }
      set { _bFlip = value; }
    }
    [global::ProtoBuf.ProtoMember(11, IsRequired = true, Name=@"AttackCellX", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int AttackCellX
    {
      get { return _AttackCellX; }
      set { _AttackCellX = value; }
    }
    [global::ProtoBuf.ProtoMember(12, IsRequired = true, Name=@"AttackCellY", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int AttackCellY
    {
      get { return _AttackCellY; }
      set { _AttackCellY = value; }
    }
    /// <summary>
    /// NewBulletPrefab is required and goes out as a length-delimited string on every shot, so its
    /// length adds directly to the size of each shot message.
    /// </summary>
    [global::ProtoBuf.ProtoMember(13, IsRequired = true, Name=@"NewBulletPrefab", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string NewBulletPrefab
    {
      get { return _NewBulletPrefab; }
      set { _NewBulletPrefab = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Carries only a bullet id. Example: id 100 encodes as a 1-byte key plus a 1-byte varint, 2
  /// bytes in all; id 200 needs a 2-byte varint, so 3 bytes.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgDestroyBullet")]
  public class MsgDestroyBullet : global::ProtoBuf.IExtensible
  {
    private int _nBulletId;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nBulletId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nBulletId
    {
      get { return _nBulletId; }
      set { _nBulletId = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Reports a hit: the bullet, the attacker id, the id of the role hit, an HP value and a boost
  /// flag. All are required and sit at tags below 16, so each key is a single byte.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgPlayerHurt")]
  public class MsgPlayerHurt : global::ProtoBuf.IExtensible
  {
    private int _nBulletId;
    private int _nAttackerId;
    private int _nBeAttackerId;
    private int _nHP;
    private bool _bBoost;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nBulletId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nBulletId
    {
      get { return _nBulletId; }
      set { _nBulletId = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"nAttackerId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nAttackerId
    {
      get { return _nAttackerId; }
      set { _nAttackerId = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"nBeAttackerId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nBeAttackerId
    {
      get { return _nBeAttackerId; }
      set { _nBeAttackerId = value; }
    }
    [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name=@"nHP", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nHP
    {
      get { return _nHP; }
      set { _nHP = value; }
    }
    [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name=@"bBoost", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool bBoost
    {
      get { return _bBoost; }
      set { _bBoost = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// Binds an int role id to a template id and a name; all three are required.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgChooseRole")]
  public class MsgChooseRole : global::ProtoBuf.IExtensible
  {
    private int _RoleID;
    private int _nTemplateId;
    private string _Name;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"RoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int RoleID
    {
      get { return _RoleID; }
      set { _RoleID = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"nTemplateId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nTemplateId
    {
      get { return _nTemplateId; }
      set { _nTemplateId = value; }
    }
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"Name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
        
  /// <summary>
  /// An int nTime plus a nested MsgVector3 CarPos, both required.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgGameStart")]
  public class MsgGameStart : global::ProtoBuf.IExtensible
  {
    private int _nTime;
    private MsgVector3 _CarPos;
    /// <summary>
    /// nTime is a varint int here, while MsgGameRoundTime sends its nTime as a fixed32 float; the
    /// fields share a name and tag 1 but not a wire type.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nTime", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nTime
    {
      get { return _nTime; }
      set { _nTime = value; }
    }
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"CarPos", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public MsgVector3 CarPos
    {
      get { return _CarPos; }
      set { _CarPos = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// A single required int result, written as a varint at tag 1.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgGameResult")]
  public class MsgGameResult : global::ProtoBuf.IExtensible
  {
    private int _nResult;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nResult", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public int nResult
    {
      get { return _nResult; }
      set { _nResult = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

  /// <summary>
  /// A single float nTime at tag 1 in fixed32 form, so the message is always 5 bytes.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name=@"MsgGameRoundTime")]
  public class MsgGameRoundTime : global::ProtoBuf.IExtensible
  {
    private float _nTime;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"nTime", DataFormat = global::ProtoBuf.DataFormat.FixedSize)]
    public float nTime
    {
      get { return _nTime; }
      set { _nTime = value; }
    }
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }

    /// <summary>
    /// Applies a buff: the role receiving it, the buff id and the role that caused it, all required
    /// varint ints.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"MsgAddBuff")]
    public class MsgAddBuff : global::ProtoBuf.IExtensible
    {
        private int _nRoleID;
        private int _nBuffId;
        private int _nMakerRoleID;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"nRoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int nRoleID
        {
            get { return _nRoleID; }
            set { _nRoleID = value; }
        }
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"nBuffId", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int nBuffId
        {
            get { return _nBuffId; }
            set { _nBuffId = value; }
        }
        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"nMakerRoleID", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public int nMakerRoleID
        {
            get { return _nMakerRoleID; }
            set { _nMakerRoleID = value; }
        }
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
