/*
 * Wraps a parameterless action as a WPF ICommand whose enabled state is a flag fixed when the
 * instance is built.
 */
using System;
using System.Windows.Input;

namespace TorlaVel {
    public class CommandHandler : ICommand {
        private Action _action;
        private Boolean _canExecute;

        public CommandHandler(Action action, Boolean canExecute) {
            this._action = action;
            this._canExecute = canExecute;
        }

        public CommandHandler(Action action, Boolean canExecute, Object parameter) {
            this._action = action;
            this._canExecute = canExecute;
        }

        public Boolean CanExecute(Object parameter) => this._canExecute;
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Runs the stored action whatever the parameter or the flag is; a null action throws
        /// NullReferenceException here.
        /// </summary>
        public void Execute(Object parameter) => this._action();
    }
}
