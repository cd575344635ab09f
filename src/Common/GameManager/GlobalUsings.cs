// The files name the state framework both with and without "using Common.GameManager;" and
// also as "GameManager.IGameScene" under "using Common;". Importing the namespace for the
// whole project, and naming it GameManager, lets every form resolve to the same types.
global using Common.GameManager;
global using GameManager = Common.GameManager;

// The helper classes of Common.CommonHelper are named "CommonHelper.UIHelps" both inside and
// outside namespace Common.
global using CommonHelper = Common.CommonHelper;

// Files outside namespace Common that do not import it still name these framework classes
// plainly; the aliases make those names resolve to the same classes everywhere.
global using UIManager = Common.UIManager;
global using MathLib = Common.MathLib;
global using ULogFile = Common.ULogFile;
