// Stand-in for the host framework's functions manager (DD.FM.Architecture), which can't be had:
// the device functions and dialog boxes are not rebuilt; each call is written to the console and listed.
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ParametersManager;

namespace DD.FM.Architecture
{
    public class FunctionsManagerBrick : IServiceOwner
    {
        public ParametersManagerBrick parametersManager;

        public readonly List<string> ExecutedFunctions = new List<string>();
        public readonly List<string> DisplayedDialogBoxes = new List<string>();

        public FunctionsManagerBrick(ParametersManagerBrick manager)
        {
            parametersManager = manager;
        }

        public bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher launcher)
        {
            Console.WriteLine("Function: " + functionId);
            ExecutedFunctions.Add(functionId);
            launcher.NotifyAsynchronousServiceExecutionFinished(functionId, this, new object[0]);
            return true;
        }

        public void DisplayComplexDialogBox(string dialogId)
        {
            Console.WriteLine("Dialog box: " + dialogId);
            DisplayedDialogBoxes.Add(dialogId);
        }
    }
}
