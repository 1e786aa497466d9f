using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands each posted notification to every live observer of its name, by SendMessage, so handlers
/// with and without the Notification parameter both run.
/// </summary>
public class NotificationCenter
{
    private static NotificationCenter defaultCenter;
    private Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public static NotificationCenter DefaultCenter
    {
        get
        {
            if (defaultCenter == null)
            {
                defaultCenter = new NotificationCenter();
            }
            return defaultCenter;
        }
    }

    public void AddObserver(Component observer, string name)
    {
        if (!observers.ContainsKey(name))
        {
            observers[name] = new List<Component>();
        }
        observers[name].Add(observer);
    }

    public void PostNotification(Component sender, string name)
    {
        List<Component> nameObservers;
        if (!observers.TryGetValue(name, out nameObservers))
        {
            return;
        }
        // Destroyed observers compare equal to null and are dropped.
        nameObservers.RemoveAll(observer => observer == null);
        Notification note = new Notification(sender, name);
        foreach (Component observer in nameObservers.ToArray())
        {
            observer.SendMessage(name, note, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class Notification
    {
        public Component sender;
        public string name;

        public Notification(Component sender, string name)
        {
            this.sender = sender;
            this.name = name;
        }
    }
}
