using System.Windows.Forms;

namespace Solveto.Windows.Forms
{
	/// <summary>
	/// フォーマット済みのドラッグデータを含む<see cref="DragEventArgs"/>クラスです。
	/// </summary>
	/// <typeparam name="T">フォーマット済みのデータの型を指定します。</typeparam>
	public class DragDropEventArgs<T>:DragEventArgs
	{
		//インスタンス変数
		private readonly T _FormattedData;
		/// <summary>
		/// When true, the event only checks whether the drop would be accepted.
		/// </summary>
		private readonly bool _IsPreview;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="e">ベースイベントメッセージ</param>
		/// <param name="data">フォーマット済みのデータ</param>
		public DragDropEventArgs(DragEventArgs e, T data, bool isPreview)
			:base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect)
		{
			// Setting Effect on this instance does not change e, because the base values are taken
			// from e once, here.
			_FormattedData = data;
			_IsPreview = isPreview;
		}

		/// <summary>
		/// フォーマット済みのデータを取得します。
		/// </summary>
		public T FormattedData
		{
			get{return _FormattedData;}
		}

		/// <summary>
		/// 表示確認のためのイベントか取得します。
		/// </summary>
		public bool IsPreview
		{
			get{return _IsPreview;}
		}
	}
}
