namespace Velledex.Dragon.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Messaging;
    using Velledex.Dragon.Logging.Interfaces;
    using Microsoft.Win32;

    /// <summary>
    /// Uses the Windows CE driver model to create a message queue to be consumed by a Windows Service. 
    /// This service is used so that multiple processes have a way to syncrhonize logging to an Extended Log File (ELM) log.
    /// </summary>
    public abstract class EventLogger : IEventLogger
    {
        private const string DefaultKeyPath = @"Software\DragonRuntime";

        private const string LogAccessEventsKey = "LogAccessEvents";
        private const string LogInfoEventsKey = "LogInfoEvents";
        private const string LogErrorEventsKey = "LogErrorEvents";

        protected static readonly object SyncLock = new Object();

        protected readonly FileExceptionLogger ExceptionLogger;
        protected ILogRecord LogHeader;

        private readonly MessageQueue _messageQueue;
        private readonly Dictionary<int, uint> _recentLoggers = new Dictionary<int, uint>();

        public string KeyPath { get; protected set; }

        public string Source
        {
            get { return LogHeader.Source; }
            protected set
            {
                LogHeader.Source = value;
            }
        }

        protected EventLogger()
        {
            ExceptionLogger = FileExceptionLogger.ExceptionLogger;

            _messageQueue = MessageQueue.Exists(EventLogConstants.QueueName) ? new MessageQueue(EventLogConstants.QueueName) : MessageQueue.Create(EventLogConstants.QueueName);
        }

        public void Log(string source, LogCategory logCategory, EventCategory eventCategory, Priority priority, string message, bool isRecoverable)
        {
            lock (SyncLock)
            {
                try
                {
                    if (source == null)
                    {
                        throw new ArgumentNullException("source");
                    }

                    if (!Enum.IsDefined(typeof (LogCategory), logCategory))
                    {
                        throw new ArgumentOutOfRangeException("logCategory", "Value should be defined in the LogCategory enum.");
                    }

                    if (!Enum.IsDefined(typeof (EventCategory), eventCategory))
                    {
                        throw new ArgumentOutOfRangeException("eventCategory", "Value should be defined in the EventCategory enum.");
                    }

                    if (!Enum.IsDefined(typeof (Priority), priority))
                    {
                        throw new ArgumentOutOfRangeException("priority", "Value should be defined in the Priority enum.");
                    }

                    if (message == null)
                    {
                        throw new ArgumentNullException("message");
                    }

                    if (ShouldLog(eventCategory))
                    {
                        SendMessageToQueue(new LogRecord(source, logCategory, eventCategory, priority, message), isRecoverable);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogToFile(message, ex);
                }
            }
        }

        private static Message BuildMsmqMessage(LogRecord logRecord, bool isRecoverable)
        {
            Message message = new Message(logRecord.Message);
            switch (logRecord.Priority)
            {
                case Priority.High:
                    message.Priority = MessagePriority.High;
                    message.Recoverable = logRecord.EventCategory == EventCategory.Info ? false : isRecoverable;
                    break;
                case Priority.Low:
                    message.Priority = MessagePriority.Low;
                    message.Recoverable = false;
                    break;
                case Priority.Normal:
                    message.Priority = MessagePriority.Normal;
                    message.Recoverable = logRecord.EventCategory == EventCategory.Info ? false : isRecoverable;
                    break;
                default:
                    throw new Exception("LogRecord must contain log Priority");
            }

#if DEBUG
            message.Recoverable = true;
#endif

            return message;
        }

        private void SendMessageToQueue(LogRecord logRecord, bool isRecoverable)
        {
            if (logRecord == null)
            {
                throw new ArgumentNullException("logRecord");
            }

            Message msmqMessage = BuildMsmqMessage(logRecord, isRecoverable);
            if (msmqMessage == null)
            {
                throw new ArgumentNullException("msmqMessage");
            }

            this._messageQueue.Send(msmqMessage);
        }

        protected bool ShouldLog(EventCategory eventCategory)
        {
            switch (eventCategory)
            {
                case EventCategory.Access:
                    return GetLoggingCategoryValue(LogAccessEventsKey);
                case EventCategory.Error:
                    return GetLoggingCategoryValue(LogErrorEventsKey);
                case EventCategory.Info:
                    return GetLoggingCategoryValue(LogInfoEventsKey);
            }

            return false;
        }

        private bool GetLoggingCategoryValue(string key)
        {
            int val = 0;
            if (string.IsNullOrEmpty(KeyPath))
            {
                this.KeyPath = DefaultKeyPath;
            }
            try
            {
                RegistryKey reg = Registry.LocalMachine.OpenSubKey(this.KeyPath);
                if (reg != null)
                {
                    val = (int)reg.GetValue(key, 0);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Error reading logging info key from registry. " + ex.Message);
            }

            return val == 1;
        }

        protected static uint Ticks()
        {
            return unchecked((uint)(Environment.TickCount & int.MaxValue));
        }
    }
}
