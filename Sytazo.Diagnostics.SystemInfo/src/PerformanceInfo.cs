/*
 * Reads Windows performance counters for total CPU load and for one named process's CPU and I/O
 * rates. Each public getter owns one cached PerformanceCounter field. The first call checks that
 * the counter category is registered and creates the counter; later calls reuse it and return
 * NextValue. Process getters go through GetPerformanceValue, which rebuilds the cached counter
 * whenever the requested process name differs from the cached instance name. Because this state
 * lives per instance, sampling should reuse one object, as the static instance in OSInfomation
 * allows.
 */
using System;
using System.Diagnostics;

namespace Sytazo.Diagnostics.SystemInfo
{
    /// <summary>
    /// 微软有关性能计数器
    /// <![CDATA[https://msdn.microsoft.com/en-us/library/system.diagnostics.performancecountercategory(v=vs.110).aspx]]>
    /// 进程基本性能计数器信息
    /// <![CDATA[https://msdn.microsoft.com/en-us/library/w8f5kw2e(v=vs.100).aspx]]>
    /// </summary>
    public class PerformanceInfo
    {
        #region fields

        /// <summary>
        /// This is created lazily for the _Total instance of the Processor category and kept for
        /// every later sample.
        /// </summary>
        private PerformanceCounter _cpuPerformanceCounter;

        /// <summary>
        /// Holds the last % Processor Time counter for a process and is replaced when a different
        /// process name is requested.
        /// </summary>
        private PerformanceCounter _processCpuPerformanceCounter;

        private PerformanceCounter _readOperaionsSec;

        private PerformanceCounter _writeOperationsSec;

        private PerformanceCounter _dataOperationsSec;

        private PerformanceCounter _readBytesSec;

        private PerformanceCounter _writeBytesSec;

        private PerformanceCounter _dataBytesSec;

        #endregion

        #region private methods

        private void EnsureArgumentNotNull(object argument)
        {
            if (argument == null)
            {
                // The single string argument becomes the exception's parameter name, not its
                // message.
                throw new ArgumentNullException("argument is null.");
            }
        }

        private void EnsureCategoryExists(string categoryName)
        {
            try
            {
                // Throws InvalidOperationException when the category is not registered; any
                // exception from the Exists check itself is rethrown unchanged.
                if (!PerformanceCounterCategory.Exists(categoryName))
                {
                    throw new InvalidOperationException(
                        string.Format("{0} is not exist.it is not register in OS.", categoryName));
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion

        #region public methods

        public float GetCpuCurrentPerformanceValue()
        {
            try
            {
                if (_cpuPerformanceCounter == null)
                {
                    var category = "Processor";
                    EnsureCategoryExists(category);
                    // This is built only once, so later calls skip the category check entirely.
                    _cpuPerformanceCounter = new PerformanceCounter(category, "% Processor Time", "_Total");
                }
                // NextValue computes a rate against the previous sample, so the first reading from
                // a new counter is typically 0, and useful values come from later calls.
                return _cpuPerformanceCounter.NextValue();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取进程cpu性能计数器
        /// </summary>
        public float GetProcessCpuCurrentPerformance(string processName)
        {
            return GetPerformanceValue(ref _processCpuPerformanceCounter, processName, "% Processor Time");

        }

        /// <summary>
        /// IO 读取操作数
        /// </summary>
        public float GetIOReadOperationsPerSec(string processName)
        {
            return GetPerformanceValue(ref _readOperaionsSec, processName, "IO Read Operations/sec");
        }


        /// <summary>
        /// 获取进程的IO每秒写入操作数
        /// </summary>
        public float GetIOWriteOperationsPerSec(string processName)
        {
            return GetPerformanceValue(ref _writeOperationsSec, processName, "IO Write Operations/sec");

        }

        /// <summary>
        /// Follows the same cached path as the other I/O getters, using its own field.
        /// </summary>
        public float GetIODataOperationsPerSec(string processName)
        {
            return GetPerformanceValue(ref _dataOperationsSec, processName, "IO Data Operations/sec");
        }

        /// <summary>
        /// 获取进程I/O的每秒读取字节速率
        /// </summary>
        public float GetIOReadBytesPerSec(string processName)
        {
            return GetPerformanceValue(ref _readBytesSec, processName, "IO Read Bytes/sec");
        }

        /// <summary>
        /// 获取进程I/O的每秒写入字节速率
        /// </summary>
        public float GetIOWriteBytesPerSec(string processName)
        {
            return GetPerformanceValue(ref _writeBytesSec, processName, "IO Write Bytes/sec");
        }
        /// <summary>
        ///获取进程I/O的每秒数据字节速率
        /// </summary>
        public float GetIODataBytesPerSec(string processName)
        {
            return GetPerformanceValue(ref _dataBytesSec, processName, "IO Data Bytes/sec");
        }

        /// <summary>
        /// The counter is passed by ref so that a newly created counter is stored back into the
        /// caller's field, giving each public getter its own cache.
        /// </summary>
        private float GetPerformanceValue(ref PerformanceCounter performanceCounter, string processName, string counterName)
        {
            try
            {
                this.EnsureArgumentNotNull(processName);
                // Alternating process names, for example A then B then A, creates a new counter
                // each time, so each switch restarts sampling and its first value is again
                // typically 0.
                if (performanceCounter == null || performanceCounter.InstanceName != processName)
                {
                    var category = "Process";
                    EnsureCategoryExists(category);
                    // The instance name must match a process instance name in the Process
                    // category, or the counter cannot be read.
                    performanceCounter = new PerformanceCounter(category, counterName, processName);
                }
                return performanceCounter.NextValue();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }

}
