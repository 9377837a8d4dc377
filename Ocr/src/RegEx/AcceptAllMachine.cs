/*
 * Accepts every token sequence. Each transition returns one shared state that is always final and
 * never failed, so IsAccepted and StartsWithMatch both return true for any input, including an
 * empty one.
 */
namespace Ocr.RegEx
{
    public class AcceptAllMachine : Machine
    {

        public override IMachineState GetStartState()
        {
            return AcceptAllMachineState.State;
        }

        public override IMachineState Transition(IMachineState state, string token)
        {
            return AcceptAllMachineState.State;
        }

        public override bool InFinal(IMachineState state)
        {
            return true;
        }

        public override bool InFailedState(IMachineState state)
        {
            return false;
        }

        private class AcceptAllMachineState : IMachineState
        {
            public readonly static AcceptAllMachineState State = new AcceptAllMachineState();
        }
    }
}
