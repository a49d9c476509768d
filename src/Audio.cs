/*
 * Loads every compiled audio asset under the content folder's Sound and Music directories into two
 * static dictionaries, each keyed by its bare file name, and plays them by that name. LoadContent
 * must run before PlaySound or PlayMusic, because both read those dictionaries. Sound effects are
 * fired and forgotten, while music goes through the one shared currentMusic instance, so starting
 * a track replaces the one before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using System.IO;

namespace DIGIEVO
{
    public static class Audio
    {
        /// <summary>
        /// music: contains all the music... etc
        /// </summary>
        public static Dictionary<string, SoundEffect> music;

        /// <summary>
        /// sounds: contains all the sounds effects
        /// </summary>
        public static Dictionary<string, SoundEffect> sounds;

        /// <summary>
        /// Load the music and sounds!
        /// </summary>
        /// <param name="game"></param>
        public static void LoadContent(Game game)
        {
            sounds = new Dictionary<string, SoundEffect>();
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(game.Content.RootDirectory, "Sound"));
            FileInfo[] files = folder.GetFiles("*", SearchOption.AllDirectories);

            List<string> names = new List<string>();
            foreach (FileInfo file in files)
            {
                string splitFileName = file.FullName.Substring(file.FullName.LastIndexOf(Path.DirectorySeparatorChar + "Content" + Path.DirectorySeparatorChar) + 9);

                names.Add(splitFileName.Replace("\\", "/"));
            }

            for (int i = 0; i < names.Count; i++)
            {
                // Tracing Sound/ui/click.xnb: dropping the extension gives Sound/ui/click, and
                // keeping what follows the last slash gives the key click.
                string localName = names[i].Substring(0, names[i].LastIndexOf("."));

                if (localName.Contains("/"))
                    localName = localName.Substring(localName.LastIndexOf("/") + 1);

                // Only compiled .xnb files are loaded, and any other file is skipped. The asset
                // name passed to Content.Load keeps its folders but drops the extension.
                if (names[i].EndsWith(".xnb"))
                {
                    SoundEffect sound = game.Content.Load<SoundEffect>(names[i].Substring(0, names[i].LastIndexOf(".")));
                    sound.Name = localName;

                    // Keys are bare file names, so two assets with the same name in different
                    // subfolders make Dictionary.Add throw.
                    sounds.Add(localName, sound);
                }
            }

            // Music is found and loaded by the same steps, but into its own dictionary.
            music = new Dictionary<string, SoundEffect>();
            folder = new DirectoryInfo(Path.Combine(game.Content.RootDirectory, "Music"));
            files = folder.GetFiles("*", SearchOption.AllDirectories);

            names = new List<string>();
            foreach (FileInfo file in files)
            {
                string splitFileName = file.FullName.Substring(file.FullName.LastIndexOf(Path.DirectorySeparatorChar + "Content" + Path.DirectorySeparatorChar) + 9);

                names.Add(splitFileName.Replace("\\", "/"));
            }

            for (int i = 0; i < names.Count; i++)
            {
                string localName = names[i].Substring(0, names[i].LastIndexOf("."));

                if (localName.Contains("/"))
                    localName = localName.Substring(localName.LastIndexOf("/") + 1);

                if (names[i].EndsWith(".xnb"))
                {
                    SoundEffect sound = game.Content.Load<SoundEffect>(names[i].Substring(0, names[i].LastIndexOf(".")));
                    sound.Name = localName;

                    music.Add(localName, sound);
                }
            }
        }
        /// <summary>
        /// plays sounds like noises on buttons
        /// </summary>
        /// <param name="name"></param>
        public static void PlaySound(string name)
        {
            // Unknown names are ignored.
            if (sounds.ContainsKey(name))
                sounds[name].Play();
        }

        /// <summary>
        /// Currently playing music
        /// </summary>
        public static SoundEffectInstance currentMusic = null;

        /// <summary>
        /// Play music in the background
        /// </summary>
        /// <param name="name"></param>
        public static void PlayMusic(string name, bool loop = false)
        {
            // An unknown name does nothing, so the current track keeps playing.
            if (music.ContainsKey(name))
            {
                if(currentMusic != null)
                {
                    // The old instance is stopped at once and disposed before it is replaced, so
                    // only one music track plays.
                    currentMusic.Stop(true);
                    currentMusic.Dispose();
                }
                
                currentMusic = music[name].CreateInstance();
                // Each call makes a fresh instance at volume 0.7, and it loops only when asked to.
                currentMusic.Volume = 0.7f;
                currentMusic.IsLooped = loop;
                currentMusic.Play();
            }
        }
    }
}
