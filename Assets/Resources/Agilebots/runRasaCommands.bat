@echo off
rem Starts the chatbot server that the chat panel posts to (localhost:5012): the Rasa stand-in,
rem stubs/Rasa, as built by `dotnet build`. %1: the venv activate script, %2: the charlaTAN folder
rem (the stand-in needs neither). The working directory is the project root.
dotnet stubs/Rasa/bin/Rasa.dll 5012
