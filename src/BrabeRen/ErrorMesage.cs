using System;

namespace BrabeRen
{
    public class ErrorMesage
    {
        public bool Error { get; set; }
        public Exception Exception { get; set; }
    }
}
