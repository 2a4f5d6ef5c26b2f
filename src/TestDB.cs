/*
 * A scratch MonoBehaviour for trying helpers by hand. Start strips braces with a regex, and OnGUI
 * draws buttons that add or remove a TimeManager timer and clear or fire EventManager events.
 * Other methods write and read CSV files. The only state kept between calls is the id of the last
 * timer added.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ReadWriteCsv;
using System.Text.RegularExpressions;


public class TestDB : MonoBehaviour
{
    private int timeId;
    public List<TextAsset> assetList = new List<TextAsset>();

    /// <summary>
    /// Sample lines: commas inside quotes, tabs as separators, and doubled quotes inside a quoted
    /// field.
    /// </summary>
    private string str1 = "a,b,1.1,\"2,2;3,3\",\"4.4\",55.5";
    private string str2 = "a\tb\t1.1\t\"2\t2;3\t3\"\t\"4.4\",5.5.5";
    private string str3 = "The Thousand,88.88,\"9.99\",10000, 2700 ,,\"10,000\",\"It's \"\"10 Grand\"\",baby\",10K ";


    private void Start()
    {
        string str = "{123},{123},{123}";
        // The pattern matches either brace, so "{123},{123},{123}" becomes "123,123,123".
        Regex regex = new Regex("{|}");
        str = regex.Replace(str, string.Empty);
        Debug.Log(str);
    }

    private void AAA()
    {
        Debug.Log(1);
    }

    private void BBB()
    {
        Debug.Log(2);
    }

    private void Update()
    {
    }

    private void WriteTest()
    {
        using (CsvFileWriter writer = new CsvFileWriter("WriteTest.csv"))
        {
            // Writes 100 rows of five cells, Column0 to Column4; the using block disposes the
            // writer.
            for (int i = 0; i < 100; i++)
            {
                CsvRow row = new CsvRow();
                for (int j = 0; j < 5; j++)
                {
                    row.Add(string.Format("Column{0}", j));
                }
                writer.WriteRow(row);
            }
        }
    }

    private void ReadTest()
    {
        byte[] data = Encoding.UTF8.GetBytes(str3);
        var stream = new MemoryStream(data);

      
        using (CsvFileReader reader = new CsvFileReader("D:/Cloud/Work/Unity/MyExamples/BaseFifth/Assets/ThirdParty/CustomDB/TestAAA.csv"))
        {
            CsvRow row = new CsvRow();
            // One CsvRow is reused for every ReadRow call.
            while (reader.ReadRow(row))
            {
                foreach (string s in row)
                {
                    System.Console.Write(s);
                    System.Console.Write(" ");
                }
                System.Console.WriteLine();
            }
        }
    }

    private void TestA(int num)
    {
        // The delegate captures num, so each run raises the same captured copy instead of starting
        // again from the argument.
        timeId = TimeManager.Add(10f, 1, delegate ()
        {
            num++;
            Debug.Log(num);
        }, TimeManager.TimeType.Normal);
    }

    private void TestB(int num)
    {
        timeId = TimeManager.Add(10f, delegate ()
        {
            num++;
            Debug.Log(num);
        }, TimeManager.TimeType.Unscaled);
    }

    private void OnGUI()
    {
        if (GUILayout.Button("Add"))
        {
            TestA(0);
        }

        if (GUILayout.Button("Remove"))
        {
            // Only the id from the latest Add is stored, so earlier timers can no longer be passed
            // to Remove.
            TimeManager.Remove(timeId);
        }

        if (GUILayout.Button("All"))
        {
            EventManager.RemoveAllListener();
        }

        if (GUILayout.Button("Trigger"))
        {
            EventManager.TriggerEvent("aaa");
        }

    }
}
