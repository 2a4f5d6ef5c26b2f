/*
 * Plain record types in the DB namespace, each made only of public fields with no methods or
 * constructors, so other code fills and reads them field by field. XmlSerializer, which GameUtils
 * uses for its file and string helpers, reads and writes public fields like these directly. The
 * field types fix how values must be converted when records are filled: ints, floats and strings
 * are all present.
 */
using UnityEngine;
using DB;


namespace DB
{
	/// <summary>
	/// TestAAA holds eighteen public fields of int, string and float and nothing else.
	/// </summary>
	public class TestAAA {
			 public int test1;
			 public string test2;
			 public float test3;
			 public string test4;
			 public string test5;
			 public float test6;
			 public string test7;
			 public float test8;
			 public string test9;
			 public string test10;
			 public float test11;
			 public string test12;
			 public float test13;
			 public string test14;
			 public string test15;
			 public float test16;
			 public string test17;
			 public float test18;
	}

	public class DBGameUnit {
			 public int id;
			 public string name;
			 public string model;
			 public int unitType;
			 public string attributes;
			 public string animations;
			 public string description;
	}

	/// <summary>
	/// Mixes int, float and string values. durability and vibrate are kept as strings, so a reader
	/// that needs numbers from them must parse them.
	/// </summary>
	public class DBGun {
			 public int id;
			 public string name;
			 public string sight;
			 public int cameraField;
			 public int type;
			 public int triggerEvnet;
			 public float gravity;
			 public float damage;
			 public float cd;
			 public int successionNumber;
			 public float successionInterval;
			 public int onceNumber;
			 public float speed;
			 public float offsetAngle;
			 public float duration;
			 public string description;
			 public string weaponModel;
			 public string shotSound;
			 public string reloadSound;
			 public int reloadSoundNumber;
			 public string bulletModel;
			 public string shotModel;
			 public string holeModel;
			 public float triggerRadius;
			 public string durability;
			 public string vibrate;
			 public int clipNumber;
			 public float clipTime;
	}

	public class DBMap {
			 public int id;
			 public string name;
			 public int type;
			 public int level;
			 public int xml;
			 public string icon;
			 public int open;
			 public string image;
			 public string mission;
			 public string description;
			 public string other;
	}

	/// <summary>
	/// key and value are both strings, so a typed setting has to be parsed by the reader, for
	/// example with GameUtils.GetVector3FromString for a comma separated vector.
	/// </summary>
	public class DBParam {
			 public int id;
			 public string key;
			 public string value;
			 public string other;
	}

	public class DBStory {
			 public int id;
			 public int group;
			 public string name;
			 public string image;
			 public int position;
			 public string dialogue;
			 public string other;
	}

	/// <summary>
	/// Holds the text for one key in three language fields, so adding a language means adding a
	/// field here.
	/// </summary>
	public class DBText {
			 public int id;
			 public string key;
			 public string chinese;
			 public string english;
			 public string spanish;
			 public string other;
	}
}
