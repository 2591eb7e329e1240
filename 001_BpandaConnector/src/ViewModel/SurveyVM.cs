/*
 * Wraps survey, question and answer models in view models for binding. SurveyViewModel reads its
 * model's tags once and builds a QuestionViewModel for each relevant question. Each
 * QuestionViewModel keeps only the answers that are relevant to those same tags. The selected
 * answer is stored on the Question model, and SelectedAnswer translates between that model answer
 * and its wrapper.
 */
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Util;
using System;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.ViewModel
{
    public class AnswerViewModel 
    {
        public Answer Model { get; }

        public string Title
        {
            get
            {
                if (Model == null)
                    return string.Empty;
                return Model.Name;
            }
        }
        public string GroupName
        {
            get
            {
                // Unlike Title, there is no null check, so Model and its Owner must both be set.
                return Model.Owner.Name;
            }
        }

        public AnswerViewModel(Answer model)
        {
            Model = model;
        }

    }

    public class QuestionViewModel :NotifyPropertyChanged
    {

        Question Model { get; }
        public string Title
        {
            get
            {
                if (Model == null)
                    return string.Empty;
                return Model.Name;
            }
        }

        public List<AnswerViewModel> ListAnswer
        {
            get;set;
        }=new List<AnswerViewModel>();
        
        public AnswerViewModel SelectedAnswer
        {
            // Returns the wrapper whose model equals the question's selected answer. It is null
            // when nothing is selected or the selected answer was filtered out as irrelevant.
            get
            {
                if (Model == null)
                    return null;
                foreach (var a in ListAnswer)
                {
                    if(object.Equals(Model.SelectedAnswer,a.Model))
                        return a;
                }
                return null;
            }
            // AnswerViewModel does not override Equals, so this compares references. Setting null
            // or a wrapper from another question leaves the selection unchanged.
            set {
                foreach (var a in ListAnswer)
                {
                    if (object.Equals(a, value))
                    {
                        Model.SelectedAnswer = a.Model;
                        break;
                    }
                }
            }
        }
        public QuestionViewModel(Question model, List<string> listTag)
        {
            Model = model;
            // Answers are filtered by IsRelevant(listTag) and keep the model's order.
            foreach (var a in model.ListAnswer)
            {
                if (a.IsRelevant(listTag))
                {
                    AnswerViewModel ansVM = new AnswerViewModel(a);
                    ListAnswer.Add(ansVM);
                }
            }
        }
    }


    public class SurveyViewModel: NotifyPropertyChanged
    {
        Survey Model { get; }
        public List<QuestionViewModel> ListQuestion
        {
            get; set;
        } = new List<QuestionViewModel>();
        public SurveyViewModel(Survey model)
        {
            Model = model;
            // The same tag list drives both question filtering and the answer filtering inside
            // each QuestionViewModel.
            var listTag = this.Model.GetTags();
            foreach (var q in model.GetRelevantQuestions(listTag))
            {
                QuestionViewModel que = new QuestionViewModel(q,listTag);
                ListQuestion.Add(que);
            }
        }
    }
}
