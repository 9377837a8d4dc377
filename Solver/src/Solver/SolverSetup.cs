/*
 * Runs the application-wide setup in a fixed order. It then reads several static members and
 * discards them, so that those classes run their static initialization now.
 */
using Solver.General;
using Solver.Input;
using Solver2;
using Solver2._0;
using Solver2.MatchDictionary;
using Solver2.Parser;

namespace Solver
{
	public static class SolverSetup
	{
		public static void Initialize()
		{
			Example.Init();
			Subject.Initialize();
			ChapterMenu.Init();
			SymbolicForm.LoadValues();
			Language.Initialize();
			_ = InputParser.LangDat;
			_ = ManualParser.LangDat;
			_ = SolverParser.LangDat;
			_ = DifficultyMap.Unknown;
			_ = PartialMatchDictionary.SimplifyTrigIdentAddition;
		}
	}
}
