/*
 * A unit template that XmlSerializer fills from the attributes of the data element. An attribute
 * left out keeps the field's initial value, so isCollider stays true and scale stays 1. Enum
 * attributes must give the member name, not a number, and an unknown name makes deserialization
 * fail. Numbers are read in the XML invariant format, so decimals use a point whatever the device
 * locale.
 */
using System;
using System.Xml.Serialization;

namespace GameEditor
{
    /// <summary>
    /// 单位模板：$DB/Xml/Template/Unit/模板id.xml
    /// </summary>
    [Serializable]
    [XmlRoot("data")]
    public class UnitXmlData
    {
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("model")]
        public string model;                //模型，空则不创建
        /// <summary>
        /// Kept as one raw string, to be split by its user in the format the note gives.
        /// </summary>
        [XmlAttribute("animations")]
        public string animations;           //类型,动画,速度,触发;...
        [XmlAttribute("hp")]
        public int hp;
        [XmlAttribute("attack")]
        public int attack;
        [XmlAttribute("defense")]
        public int defense;
        /// <summary>
        /// For example, height="1.5" reads as 1.5f; a comma decimal is rejected.
        /// </summary>
        [XmlAttribute("height")]
        public float height;
        [XmlAttribute("gravity")]
        public float gravity;
        [XmlAttribute("jumpForce")]
        public float jumpForce;
        [XmlAttribute("attackAngle")]
        public int attackAngle;
        [XmlAttribute("attackInterval")]
        public float attackInterval;
        [XmlAttribute("moveSpeedUnit")]
        public float moveSpeedUnit;
        [XmlAttribute("attackDistance")]
        public int attackDistance;
        [XmlAttribute("moveSpeed")]
        public float moveSpeed;
        [XmlAttribute("rotateSpeed")]
        public float rotateSpeed;
        [XmlAttribute("isPaBody")]
        public bool isPaBody;               //霸体，不进入受击
        /// <summary>
        /// Absent from the XML, this stays true from its initializer.
        /// </summary>
        [XmlAttribute("isCollider")]
        public bool isCollider = true;
        [XmlAttribute("isInvulnerable")]
        public bool isInvulnerable;
        [XmlAttribute("isShowSight")]
        public bool isShowSight;
        [XmlAttribute("moveType")]
        public UnitMoveType moveType;
        [XmlAttribute("unitType")]
        public UnitType unitType;
        [XmlAttribute("campType")]
        public CampType campType;
        /// <summary>
        /// Absent from the XML, this stays 1, so the scale set in the map is used.
        /// </summary>
        [XmlAttribute("scale")]
        public float scale = 1;             //1 则使用地图中的缩放
        [XmlAttribute("isSyncMoveRotate")]
        public bool isSyncMoveRotate;
        [XmlAttribute("isBullet")]
        public bool isBullet;               //远程攻击，发射 gun
        [XmlAttribute("gun")]
        public int gun;
        [XmlAttribute("fxDeath")]
        public string fxDeath;
        [XmlAttribute("fxAttack")]
        public string fxAttack;
        [XmlAttribute("fxHit")]
        public string fxHit;
        [XmlAttribute("attackType")]
        public UnitAttackType attackType;
    }
}
