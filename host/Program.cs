using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Starts the game at the front end and plays it from typed lines: "KEYS SECONDS" holds keys
/// (letters of wasd, or - for none) that long, "space" presses Space for one frame, "click N"
/// clicks stage button N and "gizmos" draws the waypoint gizmos.
/// </summary>
static class Program
{
    static int s_frame;

    static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("FrontEnd");
        Run(2);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float seconds;
            if (words.Length == 0)
                continue;
            if (words[0] == "space")
                Run(1, KeyCode.Space);
            else if (words[0] == "click" && words.Length == 2)
            {
                // What the stage button's onClick does, when the front end shows that button.
                var button = Object.FindObjectsOfType<FrontEndLevelButton>().FirstOrDefault(b => (b.m_stageIdx + 1).ToString() == words[1]);
                if (button != null)
                    Object.FindObjectOfType<FrontEnd>().StartLevel(button.m_stageIdx);
                Run(1);
            }
            else if (words[0] == "gizmos")
                Engine.DrawGizmos();
            else if (words.Length == 2 && float.TryParse(words[1], out seconds))
                Run((int)Math.Round(seconds / Time.fixedDeltaTime), words[0].Where("wasd".Contains).Select(c => Enum.Parse<KeyCode>(c.ToString().ToUpper())).ToArray());
        }
    }

    // Steps frames of game time with the keys held, printing the bike's position, speed and
    // cash once a second.
    static void Run(int frames, params KeyCode[] keys)
    {
        Engine.SetKeys(keys);
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
            var bike = Object.FindObjectOfType<BikeController>();
            if (++s_frame % 50 == 0 && bike != null)
                Console.WriteLine("bike {0} speed {1:F1} cash £{2}", bike.transform.position, bike.GetComponent<Rigidbody>().velocity.magnitude, GameManager.Instance.Cash);
        }

        Engine.SetKeys();
    }
}
