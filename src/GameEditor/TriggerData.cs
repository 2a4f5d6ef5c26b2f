using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace GameEditor
{
    /// <summary>
    /// 触发根节点
    /// </summary>
    [Serializable]
    [XmlRoot("data")]
    public class TriggerData
    {
        /// <summary>
        /// 标签
        /// </summary>
        [XmlAttribute("tag")]
        public string tag;

        /// <summary>
        /// 触发名称
        /// </summary>
        [XmlAttribute("name")]
        public string name = "Name";

        /// <summary>
        /// 值列表
        /// </summary>
        [XmlElement("temp")]
        public List<TriggerTemp> temps = new List<TriggerTemp>();

        /// <summary>
        /// 事件列表
        /// </summary>
        [XmlElement("event")]
        public List<TriggerEvent> events = new List<TriggerEvent>();

        /// <summary>
        /// 条件列表
        /// </summary>
        [XmlElement("condition")]
        public List<TriggerCondition> conditions = new List<TriggerCondition>();

        /// <summary>
        /// Action
        /// </summary>
        [XmlElement("action")]
        public List<TriggerAction> actions = new List<TriggerAction>();
    }

    /// <summary>
    /// 触发值
    /// </summary>
    [Serializable]
    public class TriggerTemp
    {
        /// <summary>
        /// 键
        /// </summary>
        [XmlAttribute("key")]
        public string key;
        /// <summary>
        /// 值
        /// </summary>
        [XmlAttribute("value")]
        public string value;
    }

    /// <summary>
    /// 触发事件
    /// </summary>
    [Serializable]
    public class TriggerEvent
    {
        /// <summary>
        /// 事件类型
        /// </summary>
        [XmlAttribute("triggerEventType")]
        public TriggerEventType eventType;
        /// <summary>
        /// 关联编号
        /// </summary>
        [XmlAttribute("value")]
        public string value;
    }

    /// <summary>
    /// 触发条件
    /// </summary>
    [Serializable]
    public class TriggerCondition
    {
        [XmlAttribute("triggerConditionType")]
        public TriggerConditionType conditionType;
        [XmlAttribute("value")]
        public string value;
    }

    /// <summary>
    /// 触发动作
    /// </summary>
    [Serializable]
    public class TriggerAction
    {
        [XmlAttribute("triggerActionType")]
        public TriggerActionType actionType;
        [XmlAttribute("value")]
        public string value;
    }
}
