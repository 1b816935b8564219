/*
 * Builds JSON command strings and reads single values back out of reply text. Every builder uses
 * the same envelope: a fixed agilebotId, a top-level method and a parameters object. Room commands
 * nest a second method and parameters pair inside, and the kanban column and task commands do the
 * same under an artifact key. The room-size and kanban-creation commands stay one level deep.
 * Floats are formatted with the invariant culture and written as JSON strings, so 2.5 is sent as
 * "2.5" on any system locale.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Globalization;
using System;

namespace Utils
{
    public static class MessageUtil
    {
        /// <summary>
        /// Nests three levels: room_id at the first, the remove_object sub-method at the second and
        /// the object name at the innermost.
        /// </summary>
        public static string CreateRemoveObject(string roomId, string objectName)
        {
            Dictionary<string, object> remObject = new Dictionary<string, object>
            {
                { "agilebotId", "Gianluca" },
                { "method", "EliminarObjeto" },
                {
                    "parameters",
                    new Dictionary<string, object>
                    {
                        { "room_id", roomId },
                        {
                            "parameters",
                            new Dictionary<string, object>
                            {
                                { "method", "remove_object" },
                                {
                                    "parameters", new Dictionary<string, object>
                                    {
                                        {"name", objectName }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            // Serialized with Newtonsoft defaults, so a null argument becomes JSON null and is not
            // dropped.
            string json = JsonConvert.SerializeObject(remObject);
            return json;
        }

        /// <summary>
        /// The caller chooses the method name. Sizes sit next to room_id with no inner layer, so 10
        /// and 7.5 become "10" and "7.5".
        /// </summary>
        public static string CreateRoomMethod(string method, string roomId, float xSize, float zSize)
        {
            Dictionary<string, object> addObject = new Dictionary<string, object>
            {
                { "agilebotId", "Gianluca" },
                { "method", method },
                {
                    "parameters",
                    new Dictionary<string, object>
                    {
                        { "room_id", roomId },
                        { "tamanio_x",  xSize.ToString(CultureInfo.InvariantCulture) },
                        { "tamanio_z",  zSize.ToString(CultureInfo.InvariantCulture) },
                    }
                }
            };

            string json = JsonConvert.SerializeObject(addObject);
            return json;
        }

        /// <summary>
        /// Same three-level shape as CreateRemoveObject, with the inner cambiar_material call
        /// carrying the object type and material.
        /// </summary>
        public static string CreateChangeMaterial(string roomId, string objectType, string material)
        {
            Dictionary<string, object> changeMat = new Dictionary<string, object>
            {
                { "agilebotId", "Gianluca" },
                { "method", "CambiarMaterial" },
                {
                    "parameters",
                    new Dictionary<string, object>
                    {
                        { "room_id", roomId },
                        {
                            "parameters",
                            new Dictionary<string, object>
                            {
                                {"method", "cambiar_material" },
                                {
                                    "parameters",
                                    new Dictionary<string, object>
                                    {
                                        {"tipoObjeto", objectType },
                                        {"material", material }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            string json = JsonConvert.SerializeObject(changeMat);
            return json;
        }

        /// <summary>
        /// The innermost layer holds only the empty_objects method and no parameters object.
        /// </summary>
        public static string CreateEmptyRoom(string roomId)
        {
            Dictionary<string, object> emptyRoom = new Dictionary<string, object>
            {
                { "agilebotId", "Gianluca" },
                { "method", "VaciarRoom" },
                {
                    "parameters",
                    new Dictionary<string, object>
                    {
                        { "room_id", roomId },
                        {
                            "parameters",
                            new Dictionary<string, object>
                            {
                                {"method", "empty_objects" }
                            }
                        }
                    }
                }
            };

            string json = JsonConvert.SerializeObject(emptyRoom);
            return json;
        }

        /// <summary>
        /// Flat command: room_id and kanban_id sit directly under parameters.
        /// </summary>
        public static string CreateSpawnKanban(string roomId, string kanbanId)
        {
            Dictionary<string, object> spawnKanban = new Dictionary<string, object>
            {
                {"agilebotId", "Gianluca" },
                {"method", "CrearKanban" },
                {
                    "parameters", new Dictionary<string, object>
                    {
                        {"room_id", roomId },
                        {"kanban_id", kanbanId }
                    }
                }
            };

            string json = JsonConvert.SerializeObject(spawnKanban);
            return json;
        }

        /// <summary>
        /// Identifies the board under artifact instead of room_id and leaves both the outer and the
        /// inner method names to the caller.
        /// </summary>
        public static string CreateColumnMethod(string mainMethod, string kanbanId, string subMethod, string columnId, string name)
        {
            Dictionary<string, object> spawnColumn = new Dictionary<string, object>
            {
                {"agilebotId", "Gianluca" },
                {"method", mainMethod },
                {
                    "parameters", new Dictionary<string, object>
                    {
                        { "artifact", kanbanId },
                        {
                          "parameters", new Dictionary<string, object>
                          {
                              { "method", subMethod },
                              {
                                  "parameters", new Dictionary<string, object>
                                  {
                                      {"column_id", columnId },
                                      {"name", name }
                                  }
                              }
                          }
                        }

                    }
                }
            };

            string json = JsonConvert.SerializeObject(spawnColumn);
            return json;
        }

        /// <summary>
        /// Like CreateColumnMethod, but the column id goes under new_column, next to the task id,
        /// name and description.
        /// </summary>
        public static string CreateTaskMethod(string mainMethod, string kanbanId, string subMethod, string columnId, string taskId, string name, string description)
        {
            Dictionary<string, object> spawnTask = new Dictionary<string, object>
            {
                {"agilebotId", "Gianluca" },
                {"method", mainMethod },
                {
                    "parameters", new Dictionary<string, object>
                    {
                        { "artifact", kanbanId },
                        {
                          "parameters", new Dictionary<string, object>
                          {
                              { "method", subMethod },
                              {
                                  "parameters", new Dictionary<string, object>
                                  {
                                      {"new_column", columnId },
                                      {"task_id", taskId },
                                      {"name", name },
                                      {"description", description }
                                  }
                              }
                          }
                        }

                    }
                }
            };
            string json = JsonConvert.SerializeObject(spawnTask);
            return json;
        }

        /// <summary>
        /// objectType is sent as prefab. Positions and angle are invariant-culture strings, so x
        /// 1.25, z -3 and angle 90 arrive as "1.25", "-3" and "90".
        /// </summary>
        public static string CreateSpawnObject(string roomId, string objectId, string objectType, float xPos, float zPos, float angle, string objectName)
        {
            Dictionary<string, object> spawnObject = new Dictionary<string, object>
            {
                {"agilebotId", "Gianluca" },
                {"method", "CrearObjeto" },
                {
                    "parameters", new Dictionary<string, object>
                    {
                        {"room_id", roomId },
                        {
                            "parameters", new Dictionary<string, object>
                            {
                                { "method", "add_objects" },
                                {
                                    "parameters", new Dictionary<string, object>
                                    {
                                        {"object_id", objectId },
                                        {"prefab", objectType },
                                        {"pos_x", xPos.ToString(CultureInfo.InvariantCulture) },
                                        {"pos_z", zPos.ToString(CultureInfo.InvariantCulture) },
                                        {"angle", angle.ToString(CultureInfo.InvariantCulture) },
                                        {"name", objectName }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            string json = JsonConvert.SerializeObject(spawnObject);
            return json;
        }

        /// <summary>
        /// Scans the text without parsing JSON: it finds the first ordinal occurrence of key
        /// anywhere in log and returns the quoted text after it.
        /// </summary>
        public static string GetAttributeValue(string log, string key)
        {
         // Both of these keys return an empty string without searching; an absent key does the
         // same.
         if (key == "method" || key == "parameters") return "";  

                  
            // Matching is by substring, so the key is found first wherever it appears earlier in
            // the text inside a longer key or a value.
            int pos = log.IndexOf(key, StringComparison.Ordinal);
            if (pos == -1)
            {
                return "";                
            }

            // Skips the key and one more character, normally its closing quote, so the next quote
            // opens the value. For {"name": "box"}, pos lands on b and tam on the quote after x,
            // giving box.
            pos = log.IndexOf('"', pos + key.Length + 1) + 1;
            int tam = log.IndexOf('"', pos);
            // The value must be a quoted string with no escaped quote inside, because the first
            // quote after it ends the result.
            return log.Substring(pos, tam - pos);
        }
    }
}
