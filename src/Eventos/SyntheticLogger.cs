/*
 * Keeps an ordered list of log strings and prunes it when things are deleted, matching logs by
 * substrings in their text. Room, object or kanban, column and task logs form a hierarchy.
 * Removing a parent first removes the matching children found after it, so RemoveRoomLog cascades
 * through RemoveAllObjectLogs, RemoveAllColumnLogs and RemoveAllTaskLogs. Material and
 * column-title changes drop an earlier matching log and append the new one at the end. AmountLogs
 * and GetLog let callers read the list in order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
namespace Eventos
{
    public class SyntheticLogger : MonoBehaviour
    {
        public List<string> _logger = new List<string>();
        public void AddLog(string log)
        {
            _logger.Add(log);
        }

        public void RemoveRoomLog(string roomId)
        {
            // Only the first log containing both "CrearRoom" and the room id is taken, and its
            // objects are then searched only after it.
            int indexRoomLog = SearchForLogIndex(0, (log) => log.Contains("CrearRoom") && log.Contains(roomId));
            if (indexRoomLog == -1)
            {
                return;
            }

            // Children are removed before the room log itself. They all sit at higher indices, so
            // indexRoomLog stays valid for the RemoveAt below. Trace: [room r1, kanban r1 k1,
            // column k1 c1, task k1 c1 t1, object r1] loses the task, column, kanban and object in
            // that order, then the room, leaving an empty list.
            RemoveAllObjectLogs(indexRoomLog + 1, roomId);
            _logger.RemoveAt(indexRoomLog);
        }

        public void ChangeObjectMaterialLog(string log, string roomId, string objectType)
        {
            // Only the first earlier material log for this room and object type is dropped, so the
            // new log goes to the end of the list rather than taking the old position.
            int logId = SearchForLogIndex(0, (l) => l.Contains("CambiarMaterial") && l.Contains(roomId) && l.Contains(objectType));
            if (logId != -1)
            {
                _logger.RemoveAt(logId);
            }

            _logger.Add(log);
        }

        public void RemoveAllObjectLogs(string roomId)
        {
            // Unlike RemoveRoomLog, this scans from the start and leaves the room log in place.
            RemoveAllObjectLogs(0, roomId);
        }

        public void RemoveObjectLog(string roomId, string objectId)
        {
            int indexObjectLog = SearchForLogIndex(0, (log) => {
                if (log.Contains("CrearKanban") || log.Contains("CrearObjeto"))
                {
                    if (log.Contains(roomId))
                    {
                        return log.Contains(objectId);
                    }
                }
                return false;
            });
            if (indexObjectLog == -1)
            {
                return;
            }

            // Only kanban logs own column logs, so a plain object is removed without a cascade.
            if (_logger[indexObjectLog].Contains("CrearKanban"))
            {
                RemoveAllColumnLogs(indexObjectLog + 1, objectId);
            }

            _logger.RemoveAt(indexObjectLog);
        }

        public void ChangeTitleColumnLog(string kanbanId, string columnId, string title)
        {
            // The replacement log is built here and appended after the first matching
            // "update_columna" log, if any, is removed.
            string log = MessageUtil.CreateColumnMethod("AgregarColumna", kanbanId, "update_columna", columnId, title);    
            int logId = SearchForLogIndex(0, (l) => l.Contains("update_columna") && l.Contains(kanbanId) && l.Contains(columnId));
            if (logId != -1)
            {
                _logger.RemoveAt(logId);
            }

            _logger.Add(log);
        }

        public void RemoveColumnLog(string kanbanId, string columnId)
        {
            int indexColumnLog = SearchForLogIndex(0, (log) => {
                return log.Contains("AgregarColumna") && log.Contains(kanbanId) && log.Contains(columnId);
            });
            if (indexColumnLog == -1)
            {
                return;
            }

            // Tasks after the column log are cleared first, so indexColumnLog still points at the
            // column when it is removed.
            RemoveAllTaskLogs(indexColumnLog + 1, kanbanId, columnId);

            _logger.RemoveAt(indexColumnLog);
        }

        public void RemoveTaskLog(string kanbanId, string columnId, string taskId)
        {
            int indexTaskLog = SearchForLogIndex(0, (log) => {
                return log.Contains("AgregarTarea") && log.Contains(kanbanId) && log.Contains(columnId) 
                    && log.Contains(taskId);
            });

            if (indexTaskLog == -1)
            {
                return;
            }

            _logger.RemoveAt(indexTaskLog);
        }

        public int AmountLogs()
        {
            return _logger.Count;
        }

        public string GetLog(int index)
        {
            return _logger[index];
        }

        /// <summary>
        /// Linear scan from index that returns the first position whose log satisfies the
        /// predicate. It returns -1 when none does, including when index is already past the end.
        /// </summary>
        private int SearchForLogIndex(int index, System.Func<string, bool> requirements)
        {
            for (int i = index; i < _logger.Count; i++)
            {
                string currentLog = _logger[i];
                bool verified = requirements(currentLog);
                if (verified)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Each pass finds the next matching object log at or after index. After RemoveAt, the
        /// following log slides into index, so the search resumes there without skipping any.
        /// </summary>
        private void RemoveAllObjectLogs(int index, string roomId)
        {
            while (index < _logger.Count)
            {
                index = SearchForLogIndex(index, (log) =>
                {
                    return (log.Contains("CrearKanban") || log.Contains("CrearObjeto")) && log.Contains(roomId);
                });

                if (index == -1)
                {
                    return;
                }

                string objectLog = _logger[index];
                if (objectLog.Contains("CrearKanban"))
                {
                    // The kanban id is read out of the log itself, because the caller only knows
                    // the room.
                    string kanbanId = MessageUtil.GetAttributeValue(objectLog, "kanban_id");
                    RemoveAllColumnLogs(index + 1, kanbanId);
                }

                _logger.RemoveAt(index);
            }
        }

        private void RemoveAllColumnLogs(int index, string kanbanId)
        {
            while (index < _logger.Count)
            {
                index = SearchForLogIndex(index, (log) => log.Contains("AgregarColumna") && log.Contains(kanbanId));
                if (index == -1)
                {
                    return;
                }

                // Same pattern one level down: each column's tasks are removed before the column
                // log.
                string columnId = MessageUtil.GetAttributeValue(_logger[index], "column_id");
                RemoveAllTaskLogs(index + 1, kanbanId, columnId);
                _logger.RemoveAt(index);
            }
        }

        private void RemoveAllTaskLogs(int index, string kanbanId, string columnId)
        {
            while (index < _logger.Count)
            {
                index = SearchForLogIndex(index, (log) => {
                    return log.Contains("AgregarTarea") && log.Contains(kanbanId) && log.Contains(columnId);
                });

                if (index == -1)
                {
                    return;
                }

                _logger.RemoveAt(index);
            }
        }
    }
}
