/*
 * Wraps delegates as an ICommand. Execute calls CanExecute first, so invoking a disabled command
 * does nothing, and a missing predicate means the command is always enabled. CanExecuteChanged
 * fires only when the owner calls RaiseCanExecuteChanged. The generic form casts the command
 * parameter to T.
 */
using System;
using System.Reflection;
using System.Windows.Input;

namespace ZendeTix.Core.Foundation
{
	/// <summary>
	/// 命令
	/// </summary>
	public class RelayCommand: ICommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;

		/// <summary>
		/// CanExecuteChanged
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public RelayCommand(Action execute): this(execute, null)
		{
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			_execute = execute;
			if (canExecute != null)
			{
				_canExecute = canExecute;
			}
		}

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute == null || _canExecute();
		}

		public virtual void Execute(object parameter)
		{
			if (CanExecute(parameter))
			{
				_execute();
			}
		}
	}

	public class RelayCommand<T>: ICommand
	{
		readonly Action<T> _execute;
		readonly Func<T, bool> _canExecute;

		/// <summary>
		/// CanExecuteChanged
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public RelayCommand(Action<T> execute): this(execute, null)
		{
		}

		public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}
			_execute = execute;
			if (canExecute != null) _canExecute = canExecute;
		}

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		public bool CanExecute(object parameter)
		{
			if (_canExecute == null)
			{
				return true;
			}

			// Unboxing null to a value type would throw. So for RelayCommand<int>, a null
			// parameter is checked as default(T), which is 0.
			if (parameter == null && typeof(T).GetTypeInfo().IsValueType)
			{
				return _canExecute(default(T));
			}

			// A non-null parameter of another type throws InvalidCastException, for example the
			// string "5" passed to RelayCommand<int>.
			return _canExecute((T)parameter);
		}

		public virtual void Execute(object parameter)
		{
			object _parameter = parameter;

			if (CanExecute(_parameter) && _execute != null)
			{
				if (_parameter == null)
				{
					if (typeof(T).GetTypeInfo().IsValueType)
					{
						_execute(default(T));
					}
					else
					{
						// For a reference type T, null is passed through unchanged.
						_execute((T)_parameter);
					}
				}
				else
				{
					_execute((T)_parameter);
				}
			}
		}
	}
}
