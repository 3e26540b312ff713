/*
 * Holds settings parsed from a semicolon-separated string, and lets callers read or overwrite them
 * by position or by a PopStrategyEnum value cast to int. Join rebuilds the semicolon-separated
 * string. Reading past the end returns an empty string, and writing past the end is ignored. The
 * parameterless constructor leaves the array unset, so Initlizate must be called before indexing
 * or Join.
 */
using System;

namespace Galraria.bbs.Entity
{
    /// <summary>
    /// 参数对象
    /// </summary>
    public class Strategy
    {
        /// <summary>
        /// Stays null after the parameterless constructor until Initlizate assigns it.
        /// </summary>
        string[] _settings;
        /// <summary>
        /// 无参数初始化
        /// </summary>
        public Strategy()
        {}
        /// <summary>
        /// 带个数的初始化
        /// </summary>
        /// <param name="size"></param>
        public Strategy(int size)
        {
            // Slots start as null strings, so a size of 3 joins to ";;".
            _settings = new string[size];
        }
        /// <summary>
        /// 字符串初始化
        /// </summary>
        /// <param name="Settings"></param>
        public Strategy(string Settings)
        {
            // Split keeps empty fields, so "a;;b" gives three entries and "" gives one empty
            // entry.
            _settings = Settings.Split(';');
        }
        /// <summary>
        /// 讲字符串初始化
        /// </summary>
        /// <param name="Settings"></param>
        public void Initlizate(string Settings)
        {
            _settings = Settings.Split(';');
        }
        /// <summary>
        /// 属性索引
        /// </summary>
        public string this[int index]
        {
            get
            {
                // An index at or past the end returns empty instead of throwing, so for "a;b",
                // index 5 yields empty.
                if (index >= _settings.Length)
                {
                    return String.Empty;
                }
                else
                {
                    return _settings[index];
                }
            }
            set
            {
                // Writes beyond the current length are dropped, because the array never grows.
                if (index < _settings.Length)
                {
                    _settings[index] = value;
                }
            }
        }
        /// <summary>
        /// 按权限名取值
        /// </summary>
        public string this[Galraria.bbs.Kernel.PopStrategyEnum index]
        {
            // Each enum value maps directly to a position in the split list.
            get { return this[(int)index]; }
        }
        /// <summary>
        /// 连接
        /// </summary>
        /// <returns></returns>
        public string Join()
        {
            string text = String.Empty;
            // Puts ';' only between entries, so "a;b;c" round-trips unchanged.
            for (int i = 0; i < _settings.Length; i++)
            {
                if (i == 0)
                {
                    text = _settings[i];
                }
                else
                {
                    text = text + ";" + _settings[i];
                }
            }
            return text;
        }
        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Join();
        }
    }
}
