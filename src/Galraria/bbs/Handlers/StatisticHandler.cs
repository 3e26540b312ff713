/*
 * Keeps a set of named statistics counters in one XML file and reads, writes and increments them.
 * Reads either load the whole file as a cached DataSet or parse the file for one or more element
 * texts. Writes load, change and save the file under a type-wide lock. AddToday moves the day's
 * topic count into the previous-day slot when the stored date changes, and only then adds to the
 * counter.
 */
using System;
using System.Data;
using System.Xml;
using Galraria.Utils;

namespace Galraria.bbs.Handlers
{
    public class StatisticHandler
    {
        /// <summary>
        /// Every member reads or writes this one file, so they all see the same counters.
        /// </summary>
        static string path
        {
            get { return Fetch.MapPath("files/localfiles/statistic.xml"); }
        }

        public static DataSet Statistic
        {
            get
            {
                DataSet statistic;
                // When the cache is empty, the whole file is loaded into a DataSet and cached with
                // a CacheDependency on the file, which ties the cached copy to changes in that
                // file.
                if (Caching.Get("statistic") == null)
                {
                    statistic = new DataSet();
                    statistic.ReadXml(path);
                    Caching.Set("statistic", statistic, new System.Web.Caching.CacheDependency(path));
                }
                else
                {
                    statistic = (DataSet)Caching.Get("statistic");
                }
                return statistic;
            }
        }
        public static string GetValue(string elementName)
        {
            XmlTextReader reader = new XmlTextReader(path);
            XmlDocument statistic = new XmlDocument();
            statistic.Load(reader);
            reader.Close();

            // Only the first element with this tag is read. If no element has that name, Item(0)
            // is null and reading InnerText throws.
            return statistic.GetElementsByTagName(elementName).Item(0).InnerText;
        }
        public static string[] GetValues(string[] elementNames)
        {
            XmlTextReader reader = new XmlTextReader(path);
            XmlDocument statistic = new XmlDocument();
            statistic.Load(reader);
            reader.Close();

            // The file is parsed once, and the values are returned in the same order as the names.
            int i = elementNames.Length;
            string[] values = new string[i];
            for (int j = 0; j < i; j++)
            {
                values[j] = statistic.GetElementsByTagName(elementNames[j]).Item(0).InnerText;
            }
            return values;
        }
        /// <summary>
        /// Synchronized on a static method locks the type, so SetValue, SetValues and Calculate
        /// cannot interleave their load-change-save steps.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void SetValue(string elementName, string value)
        {
            XmlDocument statistic = new XmlDocument();
            statistic.Load(path);
            statistic.GetElementsByTagName(elementName).Item(0).InnerText = value;
            statistic.Save(path);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void SetValues(string[] elementNames, string[] values)
        {
            int i = elementNames.Length;
            // If the two arrays differ in length, nothing is written.
            if (i != values.Length) return;
            XmlDocument statistic = new XmlDocument();
            statistic.Load(path);
            for (int j = 0; j < i; j++)
            {
                statistic.GetElementsByTagName(elementNames[j]).Item(0).InnerText = values[j];
            }
            statistic.Save(path);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Calculate(string elementName, int augend)
        {
            XmlDocument statistic = new XmlDocument();
            statistic.Load(path);
            // int.Parse throws if the stored text is not an integer.
            int temp = int.Parse(statistic.GetElementsByTagName(elementName).Item(0).InnerText);
            temp += augend;
            // The result is clamped at zero. For example, a stored 3 with an augend of -5 is saved
            // as 0.
            temp = (temp < 0) ? 0 : temp;
            statistic.GetElementsByTagName(elementName).Item(0).InnerText = temp.ToString();
            statistic.Save(path);
        }

        public static void AddToday(string elementName, int augend)
        {
            // The dates are compared as yyyy-MM-dd strings. On the first call of a new day,
            // TodayTopics is copied to YestodayTopics before it is reset, whatever elementName is
            // passed. Each step is a separate locked call.
            if (System.DateTime.Now.ToString("yyyy-MM-dd") != System.DateTime.Parse(GetValue("Today")).ToString("yyyy-MM-dd"))
            {
                SetValue("Today", System.DateTime.Now.ToString("yyyy-MM-dd"));
                SetValue("YestodayTopics", GetValue("TodayTopics"));
                SetValue("TodayTopics", "0");
            }
            Calculate(elementName, augend);
        }
    }
}
