@echo off
rem Starts the action server of the agent in folder %2 on port %3: the Rasa stand-in, stubs/Rasa,
rem as built by `dotnet build`. %1: the venv activate script. The working directory is the project root.
dotnet stubs/Rasa/bin/Rasa.dll %3
