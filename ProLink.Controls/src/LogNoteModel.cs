/*
 * Two plain data holders: one pairs a time with a description, the other pairs a timestamp with a
 * status string. Each property reads and writes its backing field with no checks and no change
 * notification.
 */
using System;

namespace ProLink.Controls
{
    public class LogNoteModel    
    {
        private DateTime _Time;

        public DateTime Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        private String _Description;

        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public LogNoteModel() { }
    }

    public class LogStatusModel
    {
        private DateTime _TimeStamp;

        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
            set { _TimeStamp = value; }
        }

        private String _Status;

        public String Status
        {
            get { return _Status; }
            set { _Status = value; }
        }

        public LogStatusModel() { }
    }
}
