using System;
using System.Collections.Generic;
using IceEngine.Interfaces;

namespace IceEngine.Interfaces {
	/// <summary>A message: an int name and an optional body.</summary>
	public interface INotification {
		int Name { get; }
		object Body { get; }
		/// <summary>The body as a callback (null when it is something else).</summary>
		Action Action { get; }
	}

	public interface INotifier {
		void SendNotification(int name, object body = null);
	}

	public interface IFacade : INotifier {
	}
}

namespace IceEngine.Patterns {
	/// <summary>
	/// Delivers notifications to the registered mediators whose interest list holds the name, in the
	/// order they were registered.
	/// </summary>
	public class Facade : IFacade {
		private static Facade instance;
		public static Facade Instance {
			get { return instance ?? (instance = new Facade()); }
		}

		private readonly List<KeyValuePair<Mediator, IList<int>>> mediators = new List<KeyValuePair<Mediator, IList<int>>>();

		/// <summary>A mediator with the same name is replaced. The new one already receives what its OnRegister sends.</summary>
		public void RegisterMediator(Mediator mediator) {
			RemoveMediator(mediator.MediatorName);
			mediators.Add(new KeyValuePair<Mediator, IList<int>>(mediator, mediator.ListNotificationInterests()));
			mediator.OnRegister();
		}

		public void RemoveMediator(string name) {
			mediators.RemoveAll(m => m.Key.MediatorName == name);
		}

		public void SendNotification(int name, object body = null) {
			var note = new Notification(name, body);
			// A copy is walked because a handler may register or remove mediators; a removed one
			// gets nothing more.
			foreach (var m in mediators.ToArray()) {
				if (m.Value.Contains(name) && mediators.Contains(m)) {
					m.Key.HandleNotification(note);
				}
			}
		}

		private sealed class Notification : INotification {
			public Notification(int name, object body) { Name = name; Body = body; }
			public int Name { get; private set; }
			public object Body { get; private set; }
			public Action Action { get { return Body as Action; } }
		}
	}

	public abstract class Mediator : INotifier {
		public virtual string MediatorName {
			get { return GetType().Name; }
		}

		public virtual void OnRegister() {
		}

		public virtual IList<int> ListNotificationInterests() {
			return new int[0];
		}

		public virtual void HandleNotification(INotification notification) {
		}

		public void SendNotification(int name, object body = null) {
			Facade.Instance.SendNotification(name, body);
		}
	}
}
