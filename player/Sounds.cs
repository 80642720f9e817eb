// The game's sound clips, as a Unity project's Resources/Sounds folder would hold them: blank placeholders of a
// plain length (nothing is heard here), under the names the game's code asks for.
using UnityEngine;

namespace GamePlayer
{
    public static class Sounds
    {
        static readonly string[] names =
        {
            "PlatformerButtonsClick", "click", "main_theme", "flight_bg_music", "bonusAppear", "bonusDisappear", "chainKill",
            "crash", "crystal_appear", "crystal_disappear", "cs_rr", "explosion", "vzriv_1", "vzriv_2", "vistrel_protivnic",
            "vistrel_osnovnogo_korablya", "vilet_raket_1", "ulet_raket_iz_osnovnogo_korablya", "gorenie_raket_iz_osnovnogo_korablya",
            "prilet_korablya_protivnica", "zvuk_proletaushego_korablya_random", "zvuk_molnii",
            "cf-1", "cf-2", "cf-3", "cf-4", "cf-5", "cf-6", "cf-7", "cf-8", "cf-9", "cf-10", "cf-11",
            "SpaceMap_WidowOpen",
            "сs_gilsa_ground_0", "сs_gilsa_ground_1", "сs_gilsa_ground_2", "сs_gilsa_gilsa_0", "сs_gilsa_gilsa_1", "сs_gilsa_gilsa_2",
        };

        public static void Register()
        {
            foreach (string name in names) Add(name, 1f);
        }

        /// <summary>A blank clip of that length, found by the game as Resources "Sounds/name".</summary>
        public static AudioClip Add(string name, float seconds)
        {
            AudioClip clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
            EngineHost.AddResource("Sounds/" + name, clip);
            return clip;
        }
    }
}
