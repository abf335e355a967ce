/*
 * Turns command-line switches into the parameter name, time type and folder used elsewhere; Parse
 * must run before the properties are read, and a switch that was not given leaves its property
 * null.
 */
using System;
using System.IO;

namespace CYVENIA.Chart
{
    internal class CommandArgumentParser
    {
        private string[] _arguments;

        public string Parameter { get; private set; }

        public string TypeOfTime { get; private set; }

        public string Folder { get; private set; }

        public CommandArgumentParser(string[] arguments)
        {
            _arguments = arguments;
        }

        public bool Parse()
        {
            try
            {
                foreach (var argument in _arguments)
                {
                    if (argument.Length >= 3)
                    {
                        // The third character is skipped as a separator, so "-p:temp" yields the
                        // name "-p" and the value "temp", and an argument of exactly three
                        // characters gives an empty value.
                        string operationName = argument.Substring(0, 2);
                        string operationParameter = argument.Substring(3).Trim();
                        switch (operationName)
                        {
                            case "-p":
                                Parameter = operationParameter;
                                break;
                            case "-t":
                                TypeOfTime = operationParameter;
                                break;
                            case "-f":
                                // A relative value is resolved against the working directory,
                                // while a rooted value replaces it, as Path.Combine does.
                                Folder = System.IO.Path.Combine(Directory.GetCurrentDirectory(), operationParameter);
                                break;
                        }
                    }
                }
                // Unknown switches are ignored, and a repeated switch overwrites the earlier one.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
