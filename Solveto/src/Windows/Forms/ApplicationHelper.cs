/*
 * Starts a Windows Forms message loop and routes unexpected exceptions to a reporting dialog. The
 * static constructor hooks Application.ThreadException and the domain's UnhandledException before
 * any member of the class is used. Run then stores a WindowsFormsSynchronizationContext for the
 * starting thread, which the SynchronizationContext property and Post hand out so that work can be
 * sent back to that thread. The Run overloads funnel into the ApplicationContext one, and each
 * shows caught exceptions through ErrorDialog.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Solveto.Properties;
using Solveto.Threading;

namespace Solveto.Windows.Forms
{
	/// <summary>
	/// Provides commonly used methods that deal with the <see cref="Application"/> class.
	/// </summary>
	public static class ApplicationHelper
	{
		static ApplicationHelper()
		{
			InitializeErrorHandlersCore();
		}

		public static void Run(ApplicationContext context)
		{
			try
			{
				// This must come before Application.Run because the context is bound to this
				// thread, which becomes the loop's thread. Until it runs, the field stays null.
				InitializeUIThread();
				Application.Run(context);
			}
			catch(Exception ex)
			{
				ShowUnexpectedError(ex);
			}
		}

		public static void Run(Form mainForm)
		{
			try
			{
				Run(new ApplicationContext(mainForm));
			}
			catch(Exception ex)
			{
				ShowUnexpectedError(ex);
			}
		}

		/// <summary>
		/// アプリケーションを開始します。
		/// </summary>
		/// <param name="type"></param>
		/// <exception cref="ArgumentException"><paramref name="type"/>が<see cref="ApplicationContext"/>,<see cref="Form"/>から派生していません。</exception>
		public static void Run(Type type)
		{
			try
			{
				InitializeErrorHandlers();
				// The type needs a public parameterless constructor. The object is tested first as
				// an ApplicationContext and then as a Form.
				object obj = Activator.CreateInstance(type);
				ApplicationContext ctx = obj as ApplicationContext;
				if(ctx != null)
				{
					Run(ctx);
					return;
				}
				Form mainForm = obj as Form;
				if(mainForm != null)
				{
					Run(mainForm);
					return;
				}
			}
			catch(Exception ex)
			{
				ShowUnexpectedError(ex);
				return;
			}
			// This is reached only when the object is neither type. The throw sits outside the
			// try, so it reaches the caller instead of the error dialog.
			throw new ArgumentException();
		}

		static SynchronizationContext _SynchronizationContext;
		public static SynchronizationContext SynchronizationContext
		{
			get
			{
				Logging.Assert(_SynchronizationContext != null, "SynchronizationContext");
				return _SynchronizationContext;
			}
		}

		public static void Post<T>(Action<T> action, T arg)
		{
			AsyncAction<T>.FireAsync(SynchronizationContext, action, arg);
		}

		private static void InitializeUIThread()
		{
			Thread.CurrentThread.Name = "UI";
			_SynchronizationContext = new WindowsFormsSynchronizationContext();
		}

		/// <summary>
		/// シークレットキーの押下状態が対象となるキーの組み合わせのとき、<c>true</c>を取得します。
		/// </summary>
		public static bool IsSecretKeyPressed
		{
			get
			{
				// Other modifiers are masked out, so Ctrl+Shift+Alt still counts. Ctrl alone gives
				// (Control & (Shift|Control)) = Control, which is not equal, so it yields false.
				return
					(Control.ModifierKeys&(Keys.Shift|Keys.Control)) ==
					(Keys.Shift|Keys.Control);
			}
		}

		public static void ShowError(IWin32Window owner, Exception err)
		{
			ProductAssembly product = ProductAssembly.Default;
			MessageBox.Show(owner,
				err.Message,
				product!=null?product.Title:"Error",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			// This is checked after the message box closes. Holding Ctrl+Shift at that moment also
			// opens the detailed error dialog.
			if(IsSecretKeyPressed)
				ShowUnexpectedError(owner, err);
		}

		public static void ShowUnexpectedError(IWin32Window owner, Exception err)
		{
			ErrorDialog.ShowAndSend(owner, err);
		}

		public static void ShowUnexpectedError(Exception err)
		{
			ShowUnexpectedError(null, err);
		}

		//エラーハンドラの実装

		//http://msdn.microsoft.com/msdnmag/issues/05/01/ExceptionHandling

		public static void InitializeErrorHandlers()
		{
		}

		private static void InitializeErrorHandlersCore()
		{
			//InitializeDomainErrorHandlers
			try
			{
				Application.ThreadException += OnThreadException;
				AppDomain domain = AppDomain.CurrentDomain;
				if(domain != null)
				{
					// CatchException makes UI-thread exceptions raise ThreadException instead of
					// reaching UnhandledException.
					Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
					domain.UnhandledException += OnUnhandledException;
				}
				else
					Logging.Fail("AppDomain.CurrentDomain");
			}
			catch(Exception ex)
			{
				Logging.Fail(ex, "InitializeDomainErrorHandlers");
			}
		}

		private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			Exception err = e.Exception;
			if(err != null)
				ShowUnexpectedError(err);
			else
			{
				Logging.Fail("OnThreadException: no error");
			}
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject may be any object. When it is not an Exception, it is only logged.
			Exception err = e.ExceptionObject as Exception;
			if(err != null)
				ShowUnexpectedError(err);
			else
				Logging.Fail("OnThreadException: IsTerminating={1}, ExceptionObject={0}", e.ExceptionObject, e.IsTerminating);
		}
	}
}
