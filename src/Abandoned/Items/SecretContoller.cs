/*
 * Tracks four secret flags in memory and mirrors each activation onto SecretView; Available is
 * true only once all four are set.
 */
using System;
using Zenject;

namespace Abandoned.Items
{
	public class SecretContoller : IInitializable, IDisposable
	{
		readonly SecretView _view;

		/// <summary>
		/// Valid indices are 0 to 3, and any other index throws IndexOutOfRangeException. The flags
		/// start false and are not persisted by this class.
		/// </summary>
		private readonly bool[] _secrets = new bool[4];
		
		[Inject]
		public SecretContoller(SecretView view)
		{
			_view = view;
		}

		public void Initialize()
		{
			for (int i = 0; i < _secrets.Length; i++)
			{
				if(_secrets[i])
				{
					_view.Activate(i);
				}
			}
		}

		public void Dispose()
		{
		}

		public void Activate(int index)
		{
			_secrets[index] = true;
			_view.Activate(index);
		}

		public bool Activated(int index)
		{
			return _secrets[index];
		}

		public bool Available()
		{
			return _secrets[0] && _secrets[1] && _secrets[2] && _secrets[3];
		}
	}
}
