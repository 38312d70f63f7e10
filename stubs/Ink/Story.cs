// Stand-in for the ink C# runtime, not the runtime itself: each member hands on to inkjs's own Story,
// run in a Jint engine that has loaded inkjs's dist/ink.js. No ink logic is written here.
using System;
using System.Collections.Generic;
using System.IO;
using Jint;
using Jint.Native;

namespace Ink.Runtime
{
	public class Story
	{
		public delegate void VariableObserver(string variableName, object newValue);

		static Engine engine;
		readonly JsValue js;

		public Story(string jsonString)
		{
			if (engine == null)
			{
				engine = new Engine();
				engine.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ink.js")));
			}
			js = engine.Construct(engine.Evaluate("inkjs.Story"), jsonString);
			variablesState = new VariablesState(js.Get("variablesState"));
		}

		internal static JsValue Call(JsValue target, string method, params object[] args) => engine.Invoke(target.Get(method), target, args);

		// Values as the C# ink runtime gives them: int, float, string, bool, null.
		internal static object ToClr(JsValue value)
		{
			if (value.IsNull() || value.IsUndefined()) return null;
			if (value.IsBoolean()) return value.AsBoolean();
			if (value.IsString()) return value.AsString();
			// A whole number always comes back as int, so a float variable holding 2.0 reads as
			// int 2, unlike the C# ink runtime, which keeps it a float.
			if (value.IsNumber()) return value.AsNumber() % 1 == 0 ? (int)value.AsNumber() : (object)(float)value.AsNumber();
			return value.ToString();
		}

		public VariablesState variablesState { get; }
		public StoryState state => new StoryState(js.Get("state"));
		public bool canContinue => js.Get("canContinue").AsBoolean();
		public string Continue() => Call(js, "Continue").AsString();
		public void ChooseChoiceIndex(int choiceIdx) => Call(js, "ChooseChoiceIndex", choiceIdx);
		public void ChoosePathString(string path) => Call(js, "ChoosePathString", path);

		public List<Choice> currentChoices
		{
			get
			{
				List<Choice> choices = new List<Choice>();
				foreach (JsValue choice in js.Get("currentChoices").AsArray())
					choices.Add(new Choice { text = choice.Get("text").AsString(), index = (int)choice.Get("index").AsNumber() });
				return choices;
			}
		}

		public void ObserveVariable(string variableName, VariableObserver observer)
		{
			Call(js, "ObserveVariable", variableName, new Action<string, JsValue>((name, value) => observer(name, ToClr(value))));
		}

		public void BindExternalFunction<T>(string funcName, Action<T> func)
		{
			Call(js, "BindExternalFunction", funcName, new Action<JsValue>(arg => func((T)ToClr(arg))));
		}
	}

	public class Choice
	{
		public string text;
		public int index;
	}

	public class VariablesState
	{
		readonly JsValue js;
		internal VariablesState(JsValue js) => this.js = js;

		// Unknown names read as null.
		public object this[string variableName]
		{
			get => Story.ToClr(Story.Call(js, "$", variableName));
			set => Story.Call(js, "$", variableName, value);
		}
	}

	public class StoryState
	{
		readonly JsValue js;
		internal StoryState(JsValue js) => this.js = js;
		public string ToJson() => Story.Call(js, "ToJson").AsString();
		public void LoadJson(string json) => Story.Call(js, "LoadJson", json);
	}
}
