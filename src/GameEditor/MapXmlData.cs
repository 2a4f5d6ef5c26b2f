using UnityEngine;
using System;
using System.Xml.Serialization;

namespace GameEditor
{
    /// <summary>
    /// 地图数据根结构
    /// </summary>
    [Serializable]
    [XmlRoot("data")]

    public class MapXmlData
    {

        /// <summary>
        /// 场景标签
        /// </summary>
        [Header("<注释>")]
        [Tooltip("暂无")]
        [XmlAttribute("tag")]
        public string tag;

        /// <summary>
        /// 模式
        /// </summary>
        [Header("<模式类型>")]
        [Tooltip("暂无")]
        [XmlAttribute("modeType")]
        public ModeType modeType;//模式类型

        /// <summary>
        /// 网络
        /// </summary>
        [Header("<网络类型>")]
        [Tooltip("暂无")]
        [XmlAttribute("netType")]
        public NetType netType;//网络模式类型

        /// <summary>
        /// 地图阵营
        /// </summary>
        [Header("<地图阵营类型>")]
        [Tooltip("Self：个人为单位 \r\n Team：队伍为单位 \r\n All：统一单位")]
        [XmlAttribute("mapCampType")]
        public MapCampType mapCampType;

        /// <summary>
        /// 地图
        /// </summary>
        [Header("<地图资源>")]
        [Tooltip("暂无")]
        [XmlAttribute("map")]
        public string map;

        /// <summary>
        /// 是否允许自由移动
        /// </summary>
        [Header("<是否允许自由移动>")]
        [Tooltip("暂无")]
        [XmlAttribute("isMove")]
        public bool isMove = false;

        /// <summary>
        /// 背景音乐
        /// </summary>
        [Header("<背景音乐>")]
        [Tooltip("暂无")]
        [XmlAttribute("BGM")]
        public string BGM;

        /// <summary>
        /// 结束条件
        /// </summary>
        [Header("<游戏结束条件>")]
        [Tooltip("自定义，当任意条件达成自动结束游戏")]
        [XmlElement("endCondition")]
        public MapXmlCondition[] endConditions;

        /// <summary>
        /// 评级条件
        /// </summary>
        [Header("<结算评级条件>")]
        [Tooltip("自定义，当游戏结算时，根据达成条件来评级")]
        [XmlElement("levelCondition")]
        public MapXmlCondition[] starConditions;

        /// <summary>
        /// 武器列表
        /// </summary>
        [Header("<武器列表>")]
        [Tooltip("当前关卡中可使用的武器列表")]
        [XmlElement("gun")]
        public int[] guns;

        /// <summary>
        /// 物体列表
        /// </summary>
        [Header("<单位列表>")]
        [Tooltip("当前关卡中存在的单位")]
        [XmlElement("item")]
        public MapXmlItem[] items;

        /// <summary>
        /// 是否自动初始化
        /// </summary>
        [Header("<是否自动初始化>")]
        [Tooltip("直接运行游戏或者触发特定条件再运行游戏")]
        [XmlAttribute("isAuto")]
        public bool isAuto = true;
    }

    /// <summary>
    /// 地图条件数据结构
    /// </summary>
    [Serializable]
    public class MapXmlCondition
    {
        /// <summary>
        /// 触发类型
        /// </summary>
        [Header("<条件类型>")]
        [Tooltip("自定义")]
        [XmlAttribute("conditionType")]
        public UnitConditionType conditionType;

        /// <summary>
        /// 触发参数
        /// </summary>
        [Header("<数值>")]
        [Tooltip("自定义")]
        [XmlAttribute("value")]
        public string value;
    }

    /// <summary>
    /// 地图对象数据结构
    /// </summary>
    [Serializable]
    public class MapXmlItem
    {

        /// <summary>
        /// id编号
        /// </summary>
        [Header("<编号>")]
        [Tooltip("当前关卡中单位编号")]
        [XmlAttribute("id")]
        public int id;

        /// <summary>
        /// 模版编号
        /// </summary>
        [Header("<模版编号>")]
        [Tooltip("当前单位所使用的模版数据编号")]
        [XmlAttribute("templateId")]
        public string templateId;

        /// <summary>
        /// 仇恨编号
        /// </summary>
        [Header("<仇恨编号>")]
        [Tooltip("当前单位仇恨编号，默认为0则没有")]
        [XmlAttribute("threatId")]
        public int threatId = 0;

        /// <summary>
        /// 仇恨列表
        /// </summary>
        [Header("<仇恨列表>")]
        [Tooltip("当前单位仇恨列表，0,0;1,1;2,2前面表示编号后面表示优先级，数越大越优先")]
        [XmlAttribute("threatList")]
        public string threatList = "0,0";

        /// <summary>
        /// 位置数据
        /// </summary>
        [HideInInspector]
        [Header("<几何基础数据>")]
        [Tooltip("坐标，角度，比例")]
        [XmlElement("transform")]
        public MapXmlUnitTransform transform;

        /// <summary>
        /// 动作队列
        /// </summary>
        [HideInInspector]
        [Header("<动作队列>")]
        [Tooltip("自定义，每个节点包含不同执行动作")]
        [XmlElement("actionSequence")]
        public MapXmlUnitSequence actionSequence;

        /// <summary>
        /// 动作队列扩展
        /// </summary>
        [HideInInspector]
        [Header("<扩展动作队列>")]
        [Tooltip("自定义，每个节点包含不同执行动作")]
        [XmlElement("actionSequenceEx")]
        public MapXmlUnitSequence[] actionSequenceExs;

        /// <summary>
        /// 刷新列表
        /// </summary>
        [Header("<单位刷新>")]
        [Tooltip("当条件触发之后，延迟一定时间刷新一次，然后再每间隔一段时间刷新多次，是否角度随机等")]
        [XmlElement("refresh")]
        public MapXmlUnitRefresh refresh;
    }

    /// <summary>
    /// 地图对象几何数据
    /// </summary>
    [System.Serializable]
    public class MapXmlUnitTransform
    {
        /// <summary>
        /// 座标
        /// </summary>
        [XmlAttribute("position")]
        public string position;

        /// <summary>
        /// 角度
        /// </summary>
        [XmlAttribute("rotation")]
        public string rotation;

        /// <summary>
        /// 比例
        /// </summary>
        [XmlAttribute("scale")]
        public string scale;
    }

    /// <summary>
    /// 地图对象动作序列结构
    /// </summary>
    [System.Serializable]
    public class MapXmlUnitSequence
    {
        /// <summary>
        /// 开始节点
        /// </summary>
        [Header("<快速开始节点>")]
        [Tooltip("编辑模式下有效，方便快速调试")]
        [XmlAttribute("startIndex")]
        public int startIndex;

        /// <summary>
        /// 注释
        /// </summary>
        [Header("<注释>")]
        [Tooltip("注释")]
        [XmlAttribute("tag")]
        public string tag;

        /// <summary>
        /// 队列类型
        /// </summary>
        [Header("<队列类型>")]
        [Tooltip("执行一次或者循环，强制和非强制的区别")]
        [XmlAttribute("sequenceType")]
        public UnitSequenceType sequenceType;

        /// <summary>
        /// 节点列表
        /// </summary>
        [HideInInspector]
        [Header("<节点列表>")]
        [Tooltip("暂无")]
        [XmlElement("node")]
        public MapXmlUnitNode[] nodes;
    }

    /// <summary>
    /// 地图对象动作节点结构
    /// </summary>
    [System.Serializable]
    public class MapXmlUnitNode
    {
        /// <summary>
        /// 节点类型
        /// </summary>
        [Header("<节点类型>")]
        [Tooltip("暂无")]
        [XmlAttribute("type")]
        public UnitNodeType type;

        /// <summary>
        /// 节点参数
        /// </summary>
        [Header("<节点参数>")]
        [Tooltip("暂无")]
        [XmlAttribute("value")]
        public string value;
    }

    /// <summary>
    /// 地图对象刷新结构
    /// </summary>
    [System.Serializable]
    public class MapXmlUnitRefresh
    {
        /// <summary>
        /// 刷新类型
        /// </summary>
        [Header("<刷新类型>")]
        [Tooltip("刷新类型，自动触发（当开始游戏执行），范围触发（当玩家到达触发范围执行），事件触发（当玩家主动调用事件触发）")]
        [XmlAttribute("refreshType")]
        public UnitRefreshType refreshType;

        /// <summary>
        /// 刷新延迟
        /// </summary>
        [Header("<刷新延迟时间>")]
        [Tooltip("当触发之后延迟多久刷新一次")]
        [XmlAttribute("refreshDelay")]
        public float refreshDelay;

        /// <summary>
        /// 刷新次数
        /// </summary>
        [Header("<重复刷新次数>")]
        [Tooltip("在延迟刷新执行之后，重复刷新执行的次数")]
        [XmlAttribute("refreshCount")]
        public int refreshCount;

        /// <summary>
        /// 刷新间隔
        /// </summary>
        [Header("<重复刷新间隔时间>")]
        [Tooltip("在延迟刷新执行之后，重复刷新每次执行的间隔时间")]
        [XmlAttribute("refreshInterval")]
        public float refreshInterval;

        /// <summary>
        /// 刷新数量
        /// </summary>
        [Header("<每次刷新数量>")]
        [Tooltip("每次刷新创建多少个单位")]
        [XmlAttribute("createNumber")]
        public int createNumber = 0;

        /// <summary>
        /// 刷新范围
        /// </summary>
        [Header("<每次刷新范围>")]
        [Tooltip("每次刷新单位生成的范围")]
        [XmlAttribute("createRange")]
        public float createRange = 0;

        /// <summary>
        /// 触发范围
        /// </summary>
        [Header("<触发范围>")]
        [Tooltip("触发执行刷新的检测范围，只有在刷新类型是范围触发才有效")]
        [XmlAttribute("triggerRange")]
        public float triggerRange = 0;

        /// <summary>
        /// 自定义标签，位置关系
        /// </summary>
        [Header("<自定义标签>")]
        [Tooltip("联机定位")]
        [XmlAttribute("customTag")]
        public string customTag;

        /// <summary>
        /// 是否开始执行
        /// </summary>
        [HideInInspector]
        public bool isStart = false;

        /// <summary>
        /// 是否相对定位
        /// </summary>
        [Header("<是否相对定位>")]
        [Tooltip("用来确定碰撞，从坐标点节点向下检测，否者从坐标节点上方向下检测，仅对地面单位有效")]
        [XmlAttribute("isLocalLocation")]
        public bool isLocalLocation;

        /// <summary>
        /// 是否随机角度
        /// </summary>
        [Header("<是否随机生成角度>")]
        [Tooltip("每个单位生成之后是否随机角度")]
        [XmlAttribute("isRandomRotation")]
        public bool isRandomRotation = true;
    }
}
