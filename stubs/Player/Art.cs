// The player's blank art for what a scene or a prefab would have been given in the editor: placeholder textures,
// sounds, materials, shaders and skins named after the field, and blank models (an object with a renderer).
using System;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Art
    {
        // The kinds of art field the scripts have that Resources.Load gives a placeholder for.
        private static readonly Type[] ms_placeholderTypes =
        {
            typeof(Texture), typeof(AudioClip), typeof(Material), typeof(Shader), typeof(GUISkin)
        };

        // Gives each empty public art field of the component a placeholder named after the field: a model for a
        // Transform or GameObject, an empty array for an array of art.
        public static void Fill(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(component) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (type.IsArray && (IsPlaceholder(type.GetElementType()) || type.GetElementType() == typeof(Transform)))
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type == typeof(Transform))
                {
                    field.SetValue(component, Model(field.Name).transform);
                }
                else if (type == typeof(GameObject))
                {
                    field.SetValue(component, Model(field.Name));
                }
                else if (IsPlaceholder(type))
                {
                    field.SetValue(component, Resources.Load(field.Name, type));
                }
            }
        }

        // A blank model: an asset (kept in the prefab table under Models/) with a renderer and its material.
        public static GameObject Model(string name)
        {
            string path = "Models/" + name;
            GameObject model = (GameObject)Resources.Load(path, typeof(GameObject));
            if (model == null)
            {
                Host.RegisterPrefab(path, () => Blank(name));
                model = (GameObject)Resources.Load(path, typeof(GameObject));
            }
            return model;
        }

        // A new object named `name` with a renderer drawing the placeholder material of that name.
        public static GameObject Blank(string name)
        {
            GameObject blank = new GameObject(name);
            blank.AddComponent<MeshRenderer>().sharedMaterial = (Material)Resources.Load(name, typeof(Material));
            return blank;
        }

        private static bool IsPlaceholder(Type type)
        {
            return Array.IndexOf(ms_placeholderTypes, type) >= 0;
        }
    }
}
